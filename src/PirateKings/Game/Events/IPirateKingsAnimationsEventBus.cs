/*
 * Event bus through which animation code announces points in its sequences: wheel switches, enemy
 * and player bucket movements, avatar reveals and duplicate fades, cannonball shots, Inky and
 * special-offer sequences. Every event has a Report method of matching name. All of them take no
 * arguments except ReportPowerupAnimationStateCompleted, which passes the
 * PowerupBottleAnimationState that was reached.
 */
using UnityEngine;
using System;

namespace PirateKings.Game.Events
{
    using Assets.Scripts.Game.AnimationBehaviours.Powerups;
    using global::Web_Service.ServerObjects.DataObjects;

    public interface IPirateKingsAnimationsEventBus
    {
        event Action WheelSwitchAnimationStarted;
        event Action WheelSwitchAnimationEnded;
        /// <summary>
        /// Bucket events come in two sets. The enemy set covers leaving the screen, going away,
        /// nearing the island and leaving it. The player set below covers the screen edge, the
        /// wheel and the island.
        /// </summary>
        event Action EnemyBucketOutOfScreen;
        event Action EnemyBucketWentAway;
        event Action EnemyBucketCameNearTheIsland;
        event Action EnemyBucketGoOutFromTheIsland;
        event Action PlayerBucketOutOfScreen;
        event Action PlayerBucketNearTheWheel;
        event Action PlayerBucketNearTheIsland;
        event Action AvatarRevealAnimationFinished;
        event Action CannonballShot;
        event Action InkyEntrance;
        event Action InkyInactive;
        event Action NewPirateAvatarBoughtHideAnimationFinished;
        event Action DuplicateAvatarFadeOutAnimationEnded;
        event Action DuplicateAvatarFadeInAnimationEnded;
        /// <summary>
        /// HideDuplicateAvatarAnimationStarted marks a start while the three duplicate-avatar
        /// events before it mark ends, so listeners can tell the two edges of that sequence apart.
        /// </summary>
        event Action RevealDuplicateAvatarAnimationEnded;
        event Action HideDuplicateAvatarAnimationStarted;
        event Action<PowerupBottleAnimationState> PowerupAnimationStateCompleted;

        event Action SpecialOfferAnimationSequenceEnd;

        event Action SpecialOfferChestAnimationEnd;

        void ReportWheelSwitchAnimationStarted();
        void ReportWheelSwitchAnimationEnded();
        void ReportEnemyBucketOutOfScreen();
        void ReportEnemyBucketWentAway();
        void ReportEnemyBucketCameNearTheIsland();
        void ReportEnemyBucketGoOutFromTheIsland();
        void ReportPlayerBucketNearTheIsland();
        void ReportPlayerBucketNearTheWheel();
        void ReportPlayerBucketOutOfScreen();
        void ReportNewPirateAvatarBoughtHideAnimationFinished();
        void ReportAvatarRevealAnimationFinished();
        void ReportDuplicateAvatarFadeOutAnimationEnded();
        void ReportDuplicateAvatarFadeInAnimationEnded();
        void ReportRevealDuplicateAvatarAnimationEnded();
        void ReportHideDuplicateAvatarAnimationStarted();
        void ReportCannonballShot();
        void ReportInkyEntrance();
        void ReportInkyInactive();

        void ReportPowerupAnimationStateCompleted(PowerupBottleAnimationState state);
        
        void ReportSpecialOfferAnimationSequenceEnd();

        void ReportSpecialOfferChestAnimationEnd();
    }
}
