/*
 * Lets animation code announce points in the game's animations to listeners that wait on them,
 * such as wheel switches, enemy and player bucket movement, avatar reveals, powerup bottles and
 * special offers. Each Report method raises the event of the same name and does nothing else.
 * Whatever a listener does therefore depends only on when the animation side calls Report. No
 * state is kept beyond the subscriber lists.
 */
using System;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Game.AnimationBehaviours.Powerups;
using UnityEngine;

namespace PirateKings.Game.Events
{
    public class PirateKingsAnimationsEventBus : IPirateKingsAnimationsEventBus
    {
        /// <summary>
        /// The start and end of the wheel switch are separate events, so a listener that needs both
        /// must subscribe to each.
        /// </summary>
        public event Action WheelSwitchAnimationStarted;

        public event Action WheelSwitchAnimationEnded;

        /// <summary>
        /// The four enemy bucket events are independent, and this bus does not enforce the order in
        /// which they are reported.
        /// </summary>
        public event Action EnemyBucketOutOfScreen;

        public event Action EnemyBucketWentAway;

        public event Action EnemyBucketCameNearTheIsland;

        public event Action EnemyBucketGoOutFromTheIsland;

        /// <summary>
        /// Player bucket positions are reported the same way, with one parameterless event per
        /// position.
        /// </summary>
        public event Action PlayerBucketOutOfScreen;

        public event Action PlayerBucketNearTheWheel;

        public event Action PlayerBucketNearTheIsland;

        public event Action AvatarRevealAnimationFinished;

        public event Action CannonballShot;

        public event Action InkyEntrance;

        public event Action InkyInactive;

        public event Action NewPirateAvatarBoughtHideAnimationFinished;

        /// <summary>
        /// Duplicate avatar fade-out, fade-in, reveal end and hide start are four separate events,
        /// and no ordering between them is kept here.
        /// </summary>
        public event Action DuplicateAvatarFadeOutAnimationEnded;

        public event Action DuplicateAvatarFadeInAnimationEnded;

        public event Action RevealDuplicateAvatarAnimationEnded;

        public event Action HideDuplicateAvatarAnimationStarted;

        /// <summary>
        /// This is the only event here with a payload, and the completed bottle state is passed to
        /// listeners unchanged.
        /// </summary>
        public event Action<PowerupBottleAnimationState> PowerupAnimationStateCompleted;

        public event Action SpecialOfferAnimationSequenceEnd;

        public event Action SpecialOfferChestAnimationEnd;

        public void ReportWheelSwitchAnimationStarted()
        {
            WheelSwitchAnimationStarted.SafeInvoke();
        }

        public void ReportWheelSwitchAnimationEnded()
        {
            WheelSwitchAnimationEnded.SafeInvoke();
        }

        public void ReportEnemyBucketWentAway()
        {
            EnemyBucketWentAway.SafeInvoke();
        }

        public void ReportEnemyBucketOutOfScreen()
        {
            EnemyBucketOutOfScreen.SafeInvoke();
        }

        public void ReportEnemyBucketCameNearTheIsland()
        {
            EnemyBucketCameNearTheIsland.SafeInvoke();
        }

        public void ReportEnemyBucketGoOutFromTheIsland()
        {
            EnemyBucketGoOutFromTheIsland.SafeInvoke();
        }

        public void ReportPlayerBucketNearTheIsland()
        {
            PlayerBucketNearTheIsland.SafeInvoke();
        }

        public void ReportPlayerBucketNearTheWheel()
        {
            PlayerBucketNearTheWheel.SafeInvoke();
        }

        public void ReportPlayerBucketOutOfScreen()
        {
            PlayerBucketOutOfScreen.SafeInvoke();
        }

        public void ReportNewPirateAvatarBoughtHideAnimationFinished()
        {
            NewPirateAvatarBoughtHideAnimationFinished.SafeInvoke();
        }

        public void ReportDuplicateAvatarFadeOutAnimationEnded()
        {
            DuplicateAvatarFadeOutAnimationEnded.SafeInvoke();
        }

        public void ReportDuplicateAvatarFadeInAnimationEnded()
        {
            DuplicateAvatarFadeInAnimationEnded.SafeInvoke();
        }

        public void ReportRevealDuplicateAvatarAnimationEnded()
        {
            RevealDuplicateAvatarAnimationEnded.SafeInvoke();
        }

        public void ReportHideDuplicateAvatarAnimationStarted()
        {
            HideDuplicateAvatarAnimationStarted.SafeInvoke();
        }

        public void ReportAvatarRevealAnimationFinished()
        {
            AvatarRevealAnimationFinished.SafeInvoke();
        }

        public void ReportCannonballShot()
        {
            CannonballShot.SafeInvoke();
        }

        public void ReportInkyEntrance()
        {
            InkyEntrance.SafeInvoke();
        }

        public void ReportInkyInactive()
        {
            InkyInactive.SafeInvoke();
        }

        /// <summary>
        /// Every completed state goes through this single event, so a listener that cares about one
        /// bottle state must filter on the argument.
        /// </summary>
        public void ReportPowerupAnimationStateCompleted(PowerupBottleAnimationState state)
        {
            PowerupAnimationStateCompleted.SafeInvoke(state);
        }

        public void ReportSpecialOfferChestAnimationEnd()
        {
            SpecialOfferChestAnimationEnd.SafeInvoke();
        }

        /// <summary>
        /// Ending the sequence and ending the chest animation are separate reports, and listeners
        /// of one do not hear the other.
        /// </summary>
        public void ReportSpecialOfferAnimationSequenceEnd()
        {
            SpecialOfferAnimationSequenceEnd.SafeInvoke();
        }
    }
}
