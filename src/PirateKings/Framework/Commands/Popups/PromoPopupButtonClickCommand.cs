/*
 * Handles a click on a promotional popup's button by branching on the injected click data's popup
 * type and starting the matching action: screen transitions, store or menu pages, external links,
 * a purchase, Facebook actions, signals or a rewarded video. Execute retains the command, and
 * ClosePopup is the only place here that releases it, so branches that never call it leave the
 * command retained. Most navigation runs as coroutines, either through the injected coroutine
 * service or through singleton managers. Several branches also clear the login response
 * container's news-queued flag. The purchase branch sends the store's response back into
 * InAppPurchaseCallback, which reads the same click data.
 */
using Assets.Scripts.Web_Service.ServerObjects;
using MideRel;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.Game.Gameplay;

namespace PirateKings.Framework.Commands.Popups
{
    public class PromoPopupButtonClickCommand : strange.extensions.command.impl.Command
    {
        #region Injected properties

        [Inject] public Game.MyPirateAvatar.Controllers.IMyPirateAvatarController PirateAvatarController { get; set; }
        [Inject] public ICoroutineService CoroutineService { get; set; }
        /// <summary>
        /// Supplies the popup type, promotion id, extra data, premium item fields and platform
        /// restrictions that the branches and the purchase callback read.
        /// </summary>
        [Inject] public PromoPopupClickData ClickData { get; set; }
		[Inject] public Signals.ShareGame.ShareGameSignal ShareGameSignal { get; set; }
		[Inject] public IPopupManager PopupManager { get; set; }
        [Inject] public Signals.Gifting.OpenGiftingViewSignal OpenGiftingViewSignal { get; set; }
        [Inject] public Assets.Scripts.Framework.Signals.FriendsConnect.OpenFriendsConnectSignal OpenFriendsConnectSignal { get; set; }
        [Inject] public Signals.IncentiveReward.PlayIncentiveVideoSignal PlayVideoSignal { get; set; }

        #endregion

        #region Command Implementation

        public PromoPopupButtonClickCommand()
        {

        }

        public override void Execute()
        {
            // Keeps the command from being released when Execute returns; it stays retained until
            // ClosePopup calls Release.
            Retain();
            ProcceedPromoClick(ClickData);
        }

        #endregion

        #region Private methods

        void ProcceedPromoClick(Framework.DataTypes.PromoPopupClickData data)
        {
            // Each case starts its action and may then release, clear the news flag or show queued
            // popups. For example, Share dispatches the share signal and then releases, while any
            // type not listed falls to default, which releases and clears the news flag.
            switch (data.PopupType)
            {
                case PromotionalPopupType.SpinStore:
                    OpenSpinStore();
                    break;
                case PromotionalPopupType.CashStore:
                    OpenCashStore();
                    break;
                case PromotionalPopupType.Invite:
                    OpenInvite();
                    break;
                case PromotionalPopupType.Daily:
                    OpenDaily();
                    // The transition is only started as a coroutine, so queued popups are
                    // requested before it has necessarily finished.
                    ShowQueuedPopups();
                    break;
                case PromotionalPopupType.Island:
                    OpenIsland();
                    ShowQueuedPopups();
                    break;
                case PromotionalPopupType.IslandShop:
                    OpenIslandShop();
                    break;
                case PromotionalPopupType.Profile:
                // Profile and OpenMyPirates share one path, which opens the edit-profile page.
                case PromotionalPopupType.OpenMyPirates:
                    OpenMyPiratesOrProfile();
                    MarkNewsWerentRead();
                    break;
                case PromotionalPopupType.Settings:
                    OpenSettings();
                    MarkNewsWerentRead();
                    break;
                case PromotionalPopupType.AppStore:
                    OpenAppStore();
                    break;
                case PromotionalPopupType.Redirect:
                    OpenRedirect();
                    break;
                case PromotionalPopupType.InAppPurchase:
                    OpenInAppPurchase();
                    break;
                case PromotionalPopupType.Like:
                    OpenLike();
                    break;
                case PromotionalPopupType.FacebookConnect:
                    OpenFacebookConnect();
                    MarkNewsWerentRead();
                    break;
                case PromotionalPopupType.ClosePopup:
                    ClosePopup();
                    break;
                case PromotionalPopupType.OpenMap:
                    OpenMap();
                    MarkNewsWerentRead();
                    break;
                case PromotionalPopupType.FacebookFriendsPermission:
                    AskForFriendsPermission();
                    break;
                case PromotionalPopupType.Share:
	                this.ShareGame();
	                ClosePopup();
                    break;
                case PromotionalPopupType.RewardedVideo:
                    PlayRewardedVideo();
                    ClosePopup();
                    break;
                case PromotionalPopupType.Powerups:
                    OpenPowerupStore();
                    ClosePopup();
                    break;
                case PromotionalPopupType.Gifts:
                    OpenGifts();
                    ClosePopup();
                    break;
                case PromotionalPopupType.MyMaties:
                    OpenMyMaties();
                    ClosePopup();
                    break;
                case PromotionalPopupType.InviteMaties:
                    OpenInviteMaties();
                    ClosePopup();
                    break;
                // Any other popup type only releases the command and clears the news flag; it
                // starts no action.
                default:
                    ClosePopup();
                    MarkNewsWerentRead();
                    break;
            }
        }

        void AskForFriendsPermission()
        {
            // Only a successful result is handled; on failure the callback does nothing.
            JellyServiceLocator.PirateKingsFacebook.AskForFriendsPermission((success, callResult) =>
            {
                if (success)
                {
                    var promoId = ClickData.PromotionId;
                    // Seconds the popup was on screen, taken from the game clock; for example,
                    // shown at 12.5 and granted at 20.0 gives 7.5.
                    var showingTime = UnityEngine.Time.time - ClickData.ShownAtTime;
                    AnalyticsManager.LogPromoPopupClosed(promoId, PromotionalPopupType.FacebookFriendsPermission, Framework.DataTypes.PromoPopupTriggerType.Intro, Framework.DataTypes.PromoPopupActionTakenType.FriendPermissionsGranted, showingTime, ClickData.ExtraData);
                    SaveManager.IsConnectedToFacebook = true;
                    // Marks the player as connected and then reloads the preloader scene, so the
                    // rest of the game starts again from there.
                    UnityEngine.Application.LoadLevel(PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX);
                }
            });
        }

        void MarkNewsWerentRead()
        {
            // Setting the flag false is what "news weren't read" means here; the profile,
            // settings, Facebook connect, map and default branches do this.
            LoginResponseContainer.AreNewsQueued = false;
        }

        void ShowQueuedPopups()
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowQueuedPopups();
        }

        void OpenSpinStore()
        {
            // ShowPremiumStore returns a coroutine that the service runs; the opening is tagged
            // with the PromoPopup source and the promotion id.
            CoroutineService.StartCoroutine(JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowPremiumStore(InAppType.Spins, AnalyticsManager.ExtraData.GUI, PremiumStoreAnalytics.OpenStoreButton.PromoPopup.ToString(), ClickData.PromotionId));
        }

        void OpenCashStore()
        {
            CoroutineService.StartCoroutine(JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowPremiumStore(InAppType.Cash, AnalyticsManager.ExtraData.GUI, PremiumStoreAnalytics.OpenStoreButton.PromoPopup.ToString(), ClickData.PromotionId));
        }

        void OpenInvite()
        {
            CoroutineService.StartCoroutine(JellySingletonHolder<InvitePopup, InvitePopup>.Instance.Show(AnalyticsManager.ExtraData.PromotionalPopup, true, PopupTrigger.PromoPopup));
        }

        void OpenDaily()
        {
            CoroutineService.StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.SlotMachine, TransitionManager.TransitionTrigger.None));
        }

        void OpenIsland()
        {
            CoroutineService.StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView, TransitionManager.TransitionTrigger.None));
        }

        void OpenIslandShop()
        {
            // Once the max island is finished, the island view opens with no shop. Otherwise the
            // shop's SlideOpen is handed to TransitionTo as a callback, so the shop slides open
            // along with the transition.
            if (JellySingletonHolder<IslandManager, IslandManager>.Instance.DidFinishMaxIsland)
            {
                CoroutineService.StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView, TransitionManager.TransitionTrigger.None));
            }
            else
            {
                CoroutineService.StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView, TransitionManager.TransitionTrigger.None, 
                    JellySingletonHolder<IslandShop, IslandShop>.Instance.DraggbleUI.SlideOpen));
            }
        }

        void OpenMyPiratesOrProfile()
        {
            CoroutineService.StartCoroutine(OpenEditProfileMenuPage());
        }

        System.Collections.IEnumerator OpenEditProfileMenuPage()
        {
            // WaitForSeconds counts scaled game time, so the page switch waits one menu drag-slide
            // duration; settings uses the same delay.
            yield return new UnityEngine.WaitForSeconds(JellyServiceLocator.MainMenuInterface.DragSlideTime);
            JellyServiceLocator.MainMenuInterface.SwitchToEditProfile();
        }

        void OpenSettings()
        {
            CoroutineService.StartCoroutine(OpenSettingsMenuPate());
        }

        System.Collections.IEnumerator OpenSettingsMenuPate()
        {
            yield return new UnityEngine.WaitForSeconds(JellyServiceLocator.MainMenuInterface.DragSlideTime);
            JellyServiceLocator.MainMenuInterface.SwitchToSettings();
        }

        void OpenAppStore()
        {
            ExternalLinkManager.OpenAppInStore();
        }

        void OpenRedirect()
        {
            // For Redirect, the click data's ExtraData is the page handed to the link manager.
            ExternalLinkManager.OpenPage(ClickData.ExtraData);
        }

        void OpenInAppPurchase()
        {
            // The promotion id and PromoPopup trigger go with the purchase, and
            // InAppPurchaseCallback receives the store's response.
            JellySingletonHolder<ShopManager, ShopManager>.Instance.BuyItem(ClickData.PremiumItemId, ClickData.PremiumItemType, PirateKings.InAppPurchase.PurchaseTriggerType.PromoPopup, ClickData.PromotionId, InAppPurchaseCallback, true, string.Empty);
        }

        void OpenLike()
        {
            ExternalLinkManager.OpenFanPage();
        }

        void OpenFacebookConnect()
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ConnectToFacebook(false, AnalyticsManager.ExtraData.PopupClosed);
        }

        void ClosePopup()
        {
            // Only releases the retained command; no popup is hidden here.
            Release();
        }

        void OpenMap()
        {
            CoroutineService.StartCoroutine(JellySingletonHolder<GUIManager, GUIManager>.Instance.IslandMapPopup.Show(false));
        }

        private void InAppPurchaseCallback(InAppPurchaseResponse response)
        {
            // Only a valid SlotSpins purchase takes this path; any other response goes straight to
            // GUIManager.OnPurchaseResponse below.
            if (response.PurchaseType == InAppType.SlotSpins && response.IsValid)
            {
                NavigateToDailyBonusAndOpenPurchaseResponse(response);

                // True when either platform restriction string is non-empty; for example, an empty
                // Apple value with a non-empty Google value still hides the promo icon.
                bool isHidePromoForNonBoughtPackages = !string.IsNullOrEmpty(ClickData.AppleIapItemIdsRestriction) || !string.IsNullOrEmpty(ClickData.GoogleIapItemIdsRestriction);
                if (isHidePromoForNonBoughtPackages)
                {
                    JellySingletonHolder<GUIManager, GUIManager>.Instance.HidePromotionalIcon();
                }

                // Returning here keeps OnPurchaseResponse from running now, because the transition
                // callback already calls it once.
                return;
            }
            JellySingletonHolder<GUIManager, GUIManager>.Instance.OnPurchaseResponse(response);
        }

        void NavigateToDailyBonusAndOpenPurchaseResponse(InAppPurchaseResponse response)
        {
            // Runs through GameManager's coroutine helper and passes OnPurchaseResponse as the
            // transition callback, so the purchase result is handled with the slot machine
            // transition.
            JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutineHelper(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.SlotMachine, TransitionManager.TransitionTrigger.None, () => JellySingletonHolder<GUIManager, GUIManager>.Instance.OnPurchaseResponse(response)));
        }

        void ShareGame()
		{
	        // The event is stored on the signal before Dispatch, so listeners see the
	        // PromoPopupClick source.
	        ShareGameSignal.ShareGameEvent = ShareGameEvent.PromoPopupClick;
			ShareGameSignal.Dispatch();
		}

        void PlayRewardedVideo()
        {
            // Trigger and placement are set on the signal before Dispatch, in the same way as the
            // share signal.
            PlayVideoSignal.Trigger = PirateKings.Managers.Analytics.IncentiveTrigger.PromoPopup;
            PlayVideoSignal.Placement = RewardedVideoPlacementType.MainscreenRV;
            PlayVideoSignal.Dispatch();
        }

        void OpenPowerupStore()
        {
            // The popup is opened with IsFxPopup set, and the opening is logged with the
            // PromoPopup trigger.
            PopupManager.ShowPopup(PopupNamesType.PowerupsStore, new Framework.DataTypes.EmptyPopupData(){ IsFxPopup = true });
            AnalyticsManager.LogPowerUpStoreOpen(PirateKings.Managers.Analytics.PowerUpStoreOpenTrigger.PromoPopup);
        }

        void OpenGifts()
        {
            // The string "PromoPopup" is the source passed to the gifting view; the
            // friends-connect signal below gets the same value.
            OpenGiftingViewSignal.Dispatch("PromoPopup");
        }

        void OpenMyMaties()
        {
            OpenFriendsConnectSignal.Dispatch("PromoPopup");
        }

        void OpenInviteMaties()
        {
            // The popup is opened and then logged with the PromoPopup source.
            PopupManager.ShowPopup(PopupNamesType.InviteMaties);
            AnalyticsManager.LogMatiesInviteScreenOpen(PirateKings.Managers.Analytics.InviteMatiesSource.PromoPopup);
        }
        #endregion
    }
}
