/*
 * Runs the client side of receiving a pirate avatar. It starts the FX manager's bought sequence
 * and loads the avatar's icons and stand pose asynchronously. If the avatar is a duplicate, it
 * also loads the duplicate avatar's assets for the claim. Once the icons load, input is locked to
 * UGui only and the bus's reveal-finished event is subscribed. Both are released when the reveal
 * finishes or the duplicate load fails. A failed icon load cancels the sequence, shows a
 * connection-failure popup and reports false.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PirateKings.Game.MyPirateAvatar.VisualBehaviours
{
    public class PirateAvatarReceivedSequenceManager : MonoBehaviour
    {
        /// <summary>
        /// Lock token taken after the first icon load succeeds. It is released through UnlockInput
        /// on reveal finish or on a failed duplicate load.
        /// </summary>
        private InputLockObject _lockBackButtonInput;
        
        public event System.Action NonDuplicateAvatarSequenceStarted;
        /// <summary>
        /// Raised with true after the reveal animation ends, or with false from
        /// HandleErroneousAvatarLoad.
        /// </summary>
        public event System.Action<bool> AvatarRevealAnimationFinished;

        public event System.Action AvatarAssetsRetrieved;
        
        public void StartPirateAvatarReceivedSequence(PirateAvatarReceiveSequenceData avatarReceiveSequence)
        {
            JellySingletonHolder<FXManager, FXManager>.Instance.StartAvatarBoughtSequence(avatarReceiveSequence);
            var avatar = JellyServiceLocator.PirateAvatarsInventory[avatarReceiveSequence.PirateAvatar];
            avatar.GetIconsVisualDataAsync((callResult, icons) =>
            {
                if (callResult == PirateAvatarsInventoryCallResultType.Success)
                {
                    _lockBackButtonInput =
                        JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, name, "lock only back button after chest purchase response received", true));
                    JellyServiceLocator.AnimationsEventBus.AvatarRevealAnimationFinished += OnAvatarRevealAnimationFinished;
                    avatar.GetStandPoseSprite((result, standPose) =>
                    {
                        // An empty duplicate id marks a new avatar, and only this branch raises
                        // NonDuplicateAvatarSequenceStarted.
                        if (avatarReceiveSequence.DuplicateAvatarId.IsNullOrEmpty())
                        {
                            NonDuplicateAvatarSequenceStarted.SafeInvoke();
                            AvatarAssetsRetrieved.SafeInvoke();
                            JellySingletonHolder<FXManager, FXManager>.Instance
                                .StartAvatarBoughtSequenceSetReadyToOpenChest(standPose, icons.PirateFlagTexture);
                        }
                        else
                        {
                            GetDuplicateAvatarAssets(avatarReceiveSequence, standPose, icons);
                        }
                    });
                }
                else
                {
                    // No lock or subscription exists yet on this branch, so nothing is released
                    // before reporting the error.
                    HandleErroneousAvatarLoad();
                }
            });
        }

        /// <summary>
        /// Hands the duplicate's stand pose and flag to the FX manager for the claim. It then
        /// starts the ready step with the received avatar's own pose and flag.
        /// </summary>
        private void GetDuplicateAvatarAssets(PirateAvatarReceiveSequenceData receiveData, Sprite standPose,
            PirateAvatarIconsVisualData icons)
        {
            var duplicateAvatar = JellyServiceLocator.PirateAvatarsInventory[receiveData.DuplicateAvatarId];
            duplicateAvatar.GetIconsVisualDataAsync((duplicateCallResult, duplicateIcons) =>
            {
                if (duplicateCallResult == PirateAvatarsInventoryCallResultType.Success)
                {
                    duplicateAvatar.GetStandPoseSprite((duplicateResult, duplicateStandPose) =>
                    {
                        AvatarAssetsRetrieved.SafeInvoke();
                        JellySingletonHolder<FXManager, FXManager>.Instance.SaveAvatarTextureForClaim(duplicateStandPose, duplicateIcons.PirateFlagTexture);
                        JellySingletonHolder<FXManager, FXManager>.Instance
                            .StartAvatarBoughtSequenceSetReadyToOpenChest(standPose, icons.PirateFlagTexture);
                    });
                }
                else
                {
                    // Undoes the lock and subscription taken in StartPirateAvatarReceivedSequence,
                    // since the reveal that would release them will not come.
                    JellyServiceLocator.InputManager.UnlockInput(_lockBackButtonInput);
                    JellyServiceLocator.AnimationsEventBus.AvatarRevealAnimationFinished -= OnAvatarRevealAnimationFinished;
                    HandleErroneousAvatarLoad();
                }
            });
        }

        private void HandleErroneousAvatarLoad()
        {
            StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(
                UguiDarkBackgrounds.BackgroundType.None, false));
            JellySingletonHolder<FXManager, FXManager>.Instance.CancelAvatarBoughtSequence();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSimpleTextPopup(
                SimpleTextPopup.MessageTextType.ConnectionFailure, false, 3);
            AvatarRevealAnimationFinished.SafeInvoke(false);
        }

        /// <summary>
        /// Unsubscribing here keeps later reveal events on the shared bus from reaching this
        /// finished sequence.
        /// </summary>
        private void OnAvatarRevealAnimationFinished()
        {
            JellyServiceLocator.InputManager.UnlockInput(_lockBackButtonInput);
            JellyServiceLocator.AnimationsEventBus.AvatarRevealAnimationFinished -= OnAvatarRevealAnimationFinished;
            AvatarRevealAnimationFinished.SafeInvoke(true);
        }
    }
}
