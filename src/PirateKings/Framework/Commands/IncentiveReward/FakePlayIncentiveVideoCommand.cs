namespace PirateKings.Framework.Commands.IncentiveReward
{
    using global::MideRel;
    using global::MideRel.Logs;

    using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses;
    using PirateKings.Framework.Signals.IncentiveReward;
    using PirateKings.GUI.Darkbackground;
    using PirateKings.Input;
    using PirateKings.Managers.IncentiveManager;
    using PirateKings.Framework.Services;
    using PirateKings.Framework.Helpers;

    /// <summary>
    /// Class that controls rewarded fake video. It forces video to be played without request to server.
    /// </summary>
    public class FakePlayIncentiveVideoCommand : strange.extensions.command.impl.Command
    {
        #region Constants and Fields

        /// <summary>
        ///  Timing of showing messages
        /// </summary>
        private const int MESSAGE_SHOW_TIME = 3;

        /// <summary>
        ///  No retries for initalizing data.
        /// </summary>
        private const int RETRY_COUNT = 0;

        /// <summary>
        /// The input lock.
        /// </summary>
        private InputLockObject _inputLock;

        #endregion

        #region Properties
        
        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        [Inject]
        public CKMClient CkmClient { get; set; }

        /// <summary>
        ///  Gets or sets the popup manager.
        /// </summary>
        [Inject]
        public IPopupManager PopupManager { get; set; }

        /// <summary>
        /// Gets or sets the incentive manager.
        /// </summary>
        [Inject]
        public IIncentiveManager IncentiveManager { get; set; }

        /// <summary>
        /// Gets or sets the slot machine.
        /// </summary>
        [Inject]
        public SlotMachine SlotMachine { get; set; }

        /// <summary>
        ///  Gets or sets the source signal.
        /// </summary>
        [Inject]
        public FakePlayIncentiveVideoSignal SourceSignal { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Executes the command.
        /// </summary>
        public override void Execute()
        {
            // Lets retain this command until the video flow is done.
            this.Retain();

            // Input stays locked to uGUI only until Release or Fail runs DismissCommandElements.
            this.LockAllInput();

            // Subscribing before PlayVideo ensures a close or completion event raised at once is
            // still caught.
            this.SubscribeOnVideoManagerEvents();

           // The video plays with a null argument; the reward flow is driven entirely by the two
           // events.
           this.IncentiveManager.PlayVideo(null);
        }

        /// <summary>
        /// Releases this instance.
        /// </summary>
        public override void Release()
        {
            // Every exit path cleans up through these overrides, so the background, loader, input
            // lock and event handlers are removed exactly when the command ends.
            base.Release();

            this.DismissCommandElements();
        }

        /// <summary>
        /// Fails this instance.
        /// </summary>
        public override void Fail()
        {
            base.Fail();

            this.DismissCommandElements();
        }

        /// <summary>
        /// Dismisses the command elements.
        /// </summary>
        private void DismissCommandElements()
        {
            this.PopupManager.HideBackground();
            this.PopupManager.HideLoader();

            this.ReleaseInputLock();

            this.UnsubscriveFromVideoManagerEvents();
        }

        /// <summary>
        /// Lock the input with strict input rules.
        /// </summary>
        private void LockAllInput()
        {
            this._inputLock = JellyServiceLocator.InputManager.LockInput(
                new InputLockRequest(
                    InputMode.UGuiOnly,
                    "Vatch Free Video",
                    "Watch video"));
        }

        /// <summary>
        /// Releases the input lock.
        /// </summary>
        private void ReleaseInputLock()
        {
            JellyServiceLocator.InputManager.UnlockInput(this._inputLock);
        }

        /// <summary>
        /// Subscribes to video manager events.
        /// </summary>
        private void SubscribeOnVideoManagerEvents()
        {
            // Removing before adding keeps a single subscription even if this runs twice.
            this.IncentiveManager.RewardedVideoClosed -= this.OnVideoClosed;
            this.IncentiveManager.RewardedVideoClosed += this.OnVideoClosed;
            this.IncentiveManager.VideoWatchedCompletely -= this.OnVideoWatchedCompletely;
            this.IncentiveManager.VideoWatchedCompletely += this.OnVideoWatchedCompletely;
        }

        /// <summary>
        /// Unsubscribes from video manager events.
        /// </summary>
        private void UnsubscriveFromVideoManagerEvents()
        {
            this.IncentiveManager.RewardedVideoClosed -= this.OnVideoClosed;
            this.IncentiveManager.VideoWatchedCompletely -= this.OnVideoWatchedCompletely;
        }

        /// <summary>
        /// Called when video is closed.
        /// </summary>
        /// <param name="gotVideoCompletedCallback">
        /// if set to <c>true</c> [got video completed callback].
        /// </param>
        private void OnVideoClosed(bool gotVideoCompletedCallback)
        {
            // The dark background and loader stay up until a reward handler releases the command.
            PopupManager.ShowBackground(StrangeUguiDarkBackgrounds.BackgroundType.HalfBlack, true, false);
            PopupManager.ShowLoader();

            // allow music to be played.
            JellySingletonHolder<AudioManager, AudioManager>.Instance.RestorePreviousMusicVolume();

            // After a full watch, OnVideoWatchedCompletely has already run or will finish the
            // flow, so this handler stops here.
            if (gotVideoCompletedCallback)
            {
                return;
            }

            JellyServiceLocator.TraceLogManager.WriteEntry("IncentiveManager: Timeout video: Did not watch entire video");

            JellySingletonHolder<FloatingSpinBottle, FloatingSpinBottle>.Instance.UpdateVisibility();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSimpleTextPopup(
                    SimpleTextPopup.MessageTextType.FailedIncentiveReward,
                    false,
                    MESSAGE_SHOW_TIME);

            // Fail also triggers DismissCommandElements through the override.
            this.Fail();
        }

        /// <summary>
        /// Called when video was watched compeletly.
        /// </summary>
        /// <param name="watchedVideosCount">
        /// The watched videos count.
        /// </param>
        /// <param name="placement">
        /// The placement.
        /// </param>
        private void OnVideoWatchedCompletely(int watchedVideosCount, SupersonicPlacement placement)
        {
            JellyLog.Log("[IncentiveManager] Video watched completely, updating count\nCurrent count {0}", LogLevelType.Trace, this.IncentiveManager.VideosCompleted);

            JellyServiceLocator.TraceLogManager.WriteEntry("IncentiveManager: Timeout video: Watched entire video");

            // With wooden chests disabled, there is no reward request, so the command is released
            // here and input is unlocked.
            bool isWoodChestsEnabled = LoginResponseContainer.LoginResponse.Variables.is_wooden_chest_enabled_v277;

            if (isWoodChestsEnabled)
            {
                if (SourceSignal.MakeRealRequest)
                {
                    // RETRY_COUNT is 0, so a failed server request is not retried.
                    CkmClient.ReceiveVideoOfferChest(RETRY_COUNT, RewardedVideoPlacementType.Default , OnReceiveVideoOfferChestServerCallback);
                }
                else
                {
                    // The fake path builds its response from the signal, and the placement picks
                    // which handler consumes it.
                    var response = IncentiveVideoFakeResponseHelper.CreatePiratePrizeFromFakeSignal(SourceSignal as FakePlayIncentiveVideoSignal);

                    switch (SourceSignal.Placement)
                    {
                        case RewardedVideoPlacementType.DailyBonusRV:
                            OnReceiveDailyBonusServerCallback(response);
                            break;

                        case RewardedVideoPlacementType.StealRV:
                            // Steal hints use their own response type, not the prize response.
                            OnReceiveIslandStealHint(IncentiveVideoFakeResponseHelper.CreateVideoStealIslandHintResponse(SourceSignal as FakePlayIncentiveVideoSignal));
                            break;
                        default:
                            OnReceiveVideoOfferChestServerCallback(response);
                            break;
                    }
                }
            }
            else
            {
                this.Release();
            }
        }

        /// <summary>
        /// Called when received video offer.
        /// </summary>
        /// <param name="response">
        /// The response.
        /// </param>
        private void OnReceiveVideoOffer(VideoBonusClaimResponse response)
        {
            // In case video dont go through, we dont want player to loss his video opportunity
            if (response == null || (response.IsValid == false))
            {
                JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSimpleTextPopup(
                    SimpleTextPopup.MessageTextType.FailedIncentiveReward,
                    false,
                    MESSAGE_SHOW_TIME);

                // Released rather than failed, so the cleanup still runs after the failure popup.
                this.Release();
                return;
            }

            // Send analytics event!
            if (response.IncentivizedResults != null)
            {
                foreach (TalviVoDuple duple in response.IncentivizedResults)
                {
                    if (duple == null)
                    {
                        continue;
                    }

                    JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("Incentive bonus {0}: {1}", duple.Type, duple.Amount));
                }
            }

            // Update number of videos
            this.IncentiveManager.UpdateRemaningVideosToday(response.RemainingVideoBonuses, RewardedVideoPlacementType.MainscreenRV);

            JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(response.PlayerState.Spins);

            JellySingletonHolder<FloatingSpinBottle, FloatingSpinBottle>.Instance.UpdateVisibility();

            byte spins = LoginResponseContainer.LoginResponse.IncentivizedOfferSpinValue;
            // The argument pluralises the message: 1 spin gives an empty suffix and 3 gives "s".
            object[] arguments = { spins, spins > 1 ? "s" : string.Empty };
            // Release comes before the popup so the background and loader are hidden first.
            this.Release();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSimpleTextPopup(
                SimpleTextPopup.MessageTextType.GotIncentiveReward,
                false,
                MESSAGE_SHOW_TIME,
                arguments);
        }

        /// <summary>
        /// Called when chest for video received.
        /// </summary>
        /// <param name="response">
        /// The response.
        /// </param>
        private void OnReceiveVideoOfferChestServerCallback(VideoBonusClaimResponse response)
        {
            Debugger.Log("Incentive server callback: " + response);

            // In case video dont go through, we dont want player to loss his video opportunity!
            if (response == null || response.IsValid == false || response.Prize == null)
            {
                Debugger.Log("Got invalid Incentive server response!");

                JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSimpleTextPopup(
                    SimpleTextPopup.MessageTextType.FailedIncentiveReward,
                    false,
                    MESSAGE_SHOW_TIME);

                this.Release();
                return;
            }

            // Released before the chest popup so the dark background does not cover it.
            this.Release();
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowIncentiveChestPopup(response);
        }

        /// <summary>
        /// Called when received island steal hint.
        /// </summary>
        /// <param name="response">
        /// The response.
        /// </param>
        private void OnReceiveIslandStealHint(VideoStealIslandHintResponse response)
        {
            Debugger.Log("Incentive server callback: " + response);

            // Update number of videos
            this.IncentiveManager.UpdateRemaningVideosToday(response.RemainingStealHintRVCap, this.SourceSignal.Placement);

            JellySingletonHolder<ActionPopupManager, ActionPopupManager>.Instance.Hide();

            int islandIndex = response.StealHint.IslandIndex;

            // The island index comes straight from the response and is not range-checked against
            // StealIslands.
            JellySingletonHolder<IslandManager, IslandManager>.Instance.StealIslands[islandIndex].SinkIsland(false, 3f);
            // The steal button is hidden by a coroutine, while Release runs at once without
            // waiting for it.
            this.CoroutineService.StartCoroutine(
                JellySingletonHolder<GUIManager, GUIManager>.Instance.HideStealButton(
                    islandIndex));

            this.Release();
        }

        /// <summary>
        /// Called when received server callback.
        /// </summary>
        /// <param name="response">
        /// The response.
        /// </param>
        private void OnReceiveDailyBonusServerCallback(VideoBonusClaimResponse response)
        {
            // Update number of videos
            this.IncentiveManager.UpdateRemaningVideosToday(response.RemainingVideoBonuses, (RewardedVideoPlacementType)response.PlacementType);

            this.SlotMachine.HandleGlow.SetHandleGlowVisibility(false);

            // This spins right away as a free RV spin; the handle glow is switched off first.
            this.SlotMachine.TapSpin(true, SlotMachineButton.ButtonState.RVFreeSpin);

            this.Release();
        }
        #endregion
    }
}
