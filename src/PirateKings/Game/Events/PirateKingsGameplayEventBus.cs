/*
 * Central hub for gameplay notifications. Code that knows something happened calls a Report
 * method, and any number of subscribers listen on the matching event. Each Report method raises
 * exactly one event and forwards its arguments unchanged and in the same order, with no state kept
 * between calls. Because the members are C# events, only this class can raise them, so the Report
 * methods are the only way for other code to publish.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Game.Events
{
    /// <summary>
    /// The gameplay event bus: each Report method raises its event (SafeInvoke, so no listeners is fine).
    /// </summary>
    public class PirateKingsGameplayEventBus : IPirateKingsGameplayEventBus
    {
        /// <summary>
        /// Popup lifecycle events. DuplicateAvatarPopup reports its close through
        /// NewAvatarPopupClosed with clickedUseNow false, not through DuplicatePopupClosed.
        /// </summary>
        public event Action IncentiveChestUiTrigger;
        public event Action DuplicatePopupClosed;
        public event Action<Type> PopupDestoryed;
        public event Action NewAvatarPopupOpened;
        public event Action DuplicateAvatarPopupOpened;
        public event Action<bool, PirateAvatarReceiveSequenceData> NewAvatarPopupClosed;
        /// <summary>
        /// Count and amount events forward the int exactly as reported. The bus does no comparison,
        /// so a repeated value is raised again.
        /// </summary>
        public event Action<int> PlayerVisualCashAmountChanged;
        public event Action<SetLanguageResponse> ServerLanguageSet;
        public event Action<int> DailyBonusCoinsCountChanged;
        public event Action<int> AvailableMiningPiratesCountChanged;
        public event Action<int> AvailableShopItemsCountChanged;
        public event Action<int> NewsAmountChanged;
        public event Action<bool> IslandHasDamagedItemsChanged;
        public event Action CurrentPlayerAvatarBeginChange;
        public event Action<PirateAvatar> CurrentPlayerAvatarChanged;
        public event Action PirateAvatarsInventoryReady;
        /// <summary>
        /// The float level is passed through unchecked; any range is the reporter's concern.
        /// </summary>
        public event Action<float> BucketGoldLevelChanged;
        public event Action<string> SelectedPirateAvatarIconChanged;
        public event Action<string, bool, bool> PirateAvatarIconClicked;
        public event Action<string> PirateAvatarUseNowClicked;
        public event Action<BuyPirateAvatarResponse> PirateAvatarBought;
        /// <summary>
        /// Transition events carry TransitionManager states: the start event gives the start state
        /// and then the end state, and the end event gives only the state reached.
        /// </summary>
        public event Action<TransitionManager.TransitionState> CameraTransitionEnd;
        public event Action<TransitionManager.TransitionState, TransitionManager.TransitionState> CameraTransitionStart;
        public event Action MyIslandsTutorialStart;
        public event Action MyIslandsTutorialEnd;
        public event Action<string> AttackSequenceStarted;
        public event Action<string> ViewIslandSequenceStarted;
        public event Action<string> SetNewEnemyRequested;
        /// <summary>
        /// Receives the old state first, then the new one.
        /// </summary>
        public event Action<TutorialManager.TutorialState, TutorialManager.TutorialState> TutorialStateChanged;
        public event Action MyPiratesMenuPageBeginClose;
        public event Action<PirateAvatarCategoryType, PirateAvatar> PirateAvatarAddedToCategory;
        public event Action FinishIslandSequenceStarted;
        public event Action FinishIslandSequenceEnd;
        public event Action<bool> TopMenuOpenStateChange;
        public event Action WheelInitiated;
        public event Action FloatingBottleClicked;
        public event Action UpdateRemaningVideosToday;
        public event Action<bool> InAppPurchaseComplete;
        public event Action<IList<BundleItem>, bool> SpecialOfferPurchased;
        public event Action PopupClosedClicked;
        public event Action FacebookInviteFullPopupShown;
        public event Action<CompletedIslandsTutorial.TutorialStates> CompletedIslandsTutorialStateEntered;
        public event Action<CompletedIslandsTutorial.TutorialStates> CompletedIslandsTutorialCurrentStateExited;
        public event Action FacebookConnectClicked;
        public event Action<PremiumItem> PremiumItemClicked;
        /// <summary>
        /// Show and hide are separate events here and for the top-right menu, so a listener that
        /// tracks visibility subscribes to both.
        /// </summary>
        public event Action PromotinalNavButtonHideRequest;
        public event Action PromotinalNavButtonShowRequest;
        public event Action ShowTopRightMenu;
        public event Action HideTopRightMenu;
        public event Action ShieldsAtMax;
        public event Action<bool> SendForthShieldFlowFinished;
        public event Action<bool> ForthShieldTabOpenStateChanged;
        public event Action<bool> MenuDragEnd;
        public event Action MenuDragBegin;
        public event Action AddMatieClicked;

        /// <summary>
        /// The bundle list reference is handed on as is, so listeners get the same list object the
        /// reporter passed.
        /// </summary>
        public void ReportSpecialOfferPurchased(IList<BundleItem> bundleItems, bool oneTimeOffer)
        {
            SpecialOfferPurchased.SafeInvoke(bundleItems, oneTimeOffer);
        }

        /// <summary>
        /// The completed-islands tutorial has separate entered and exited events, each carrying the
        /// state concerned; the exit is reported with the state being left.
        /// </summary>
        public void ReportCompletedIslandsTutorialStateEntered(CompletedIslandsTutorial.TutorialStates state)
        {
            CompletedIslandsTutorialStateEntered.SafeInvoke(state);
        }

        public void ReportCompletedIslandsTutorialCurrentStateExited(CompletedIslandsTutorial.TutorialStates currentState)
        {
            CompletedIslandsTutorialCurrentStateExited.SafeInvoke(currentState);
        }

        public void ReportIncentiveChestUiTrigger()
        {
            IncentiveChestUiTrigger.SafeInvoke();
        }

        public void ReportDuplicatePopupClosed()
        {
            DuplicatePopupClosed.SafeInvoke();
        }

        public void ReportFinishIslandSequenceStarted()
        {
            FinishIslandSequenceStarted.SafeInvoke();
        }

        public void ReportFinishIslandSequenceEnd()
        {
            FinishIslandSequenceEnd.SafeInvoke();
        }

        public void ReportPirateAvatarAddedToCategory(PirateAvatarCategoryType category, PirateAvatar avatar)
        {
            PirateAvatarAddedToCategory.SafeInvoke(category, avatar);
        }

        /// <summary>
        /// Raises PopupDestoryed with the popup's Type. The method and event names differ, so trace
        /// listeners by the event name.
        /// </summary>
        public void ReportAbstractPopupDestoryed(Type typeOfPopup)
        {
            PopupDestoryed.SafeInvoke(typeOfPopup);
        }

        public void ReportNewAvatarPopupOpened()
        {
            NewAvatarPopupOpened.SafeInvoke();
        }

        public void ReportDuplicateAvatarPopupOpened()
        {
            DuplicateAvatarPopupOpened.SafeInvoke();
        }

        /// <summary>
        /// Raises MyPiratesMenuPageBeginClose.
        /// </summary>
        public void ReportMyPiratesmenuPageBeginClose()
        {
            MyPiratesMenuPageBeginClose.SafeInvoke();
        }

        /// <summary>
        /// clickedUseNow comes first, then the avatar data; DuplicateAvatarPopup passes false here.
        /// </summary>
        public void ReportNewAvatarPopupClosed(bool clickedUseNow, PirateAvatarReceiveSequenceData avatarData)
        {
            NewAvatarPopupClosed.SafeInvoke(clickedUseNow, avatarData);
        }

        public void ReportTutorialStateChanged(TutorialManager.TutorialState oldState, TutorialManager.TutorialState newState)
        {
            TutorialStateChanged.SafeInvoke(oldState, newState);
        }

        /// <summary>
        /// ViewIslandSequenceStarted, SetNewEnemyRequested and AttackSequenceStarted each carry a
        /// single avatar id string.
        /// </summary>
        public void ReportViewIslandSequenceStarted(string pirateAvatarId)
        {
            ViewIslandSequenceStarted.SafeInvoke(pirateAvatarId);
        }

        public void ReportSetNewEnemyRequested(string pirateAvatarId)
        {
            SetNewEnemyRequested.SafeInvoke(pirateAvatarId);
        }

        public void ReportAttackSequenceStarted(string avatarId)
        {
            AttackSequenceStarted.SafeInvoke(avatarId);
        }

        public void ReportPlayerVisualCashAmountChanged(int newAmount)
        {
            PlayerVisualCashAmountChanged.SafeInvoke(newAmount);
        }

        public void ReportServerLanguageSet(SetLanguageResponse response)
        {
            ServerLanguageSet.SafeInvoke(response);
        }

        public void ReportMyIslandsTutorialStart()
        {
            MyIslandsTutorialStart.SafeInvoke();
        }

        public void ReportMyIslandsTutorialEnd()
        {
            MyIslandsTutorialEnd.SafeInvoke();
        }

        public void ReportCameraTransitionStart(TransitionManager.TransitionState startState, TransitionManager.TransitionState endState)
        {
            CameraTransitionStart.SafeInvoke(startState, endState);
        }

        public void ReportCameraTransitionEnd(TransitionManager.TransitionState currentState)
        {
            CameraTransitionEnd.SafeInvoke(currentState);
        }

        /// <summary>
        /// The order is avatar id, isSelected, isAvailable. Swapping the two bools would still
        /// compile, so check the order at call sites.
        /// </summary>
        public void ReportPirateAvatarIconClicked(string avatarId, bool isSelected, bool isAvailable)
        {
            PirateAvatarIconClicked.SafeInvoke(avatarId, isSelected, isAvailable);
        }

        public void ReportSelectedPirateAvatarIconChanged(string avatarId)
        {
            SelectedPirateAvatarIconChanged.SafeInvoke(avatarId);
        }

        public void ReportPirateAvatarUseNowClicked(string avatarId)
        {
            PirateAvatarUseNowClicked.SafeInvoke(avatarId);
        }

        public void ReportPirateAvatarsInventoryReady()
        {
            PirateAvatarsInventoryReady.SafeInvoke();
        }

        public void ReportBucketGoldLevelChanged(float level)
        {
            BucketGoldLevelChanged.SafeInvoke(level);
        }

        public void ReportCurrentPlayerAvatarBeginChange()
        {
            CurrentPlayerAvatarBeginChange.SafeInvoke();
        }

        public void ReportCurrentPlayerAvatarChanged(PirateAvatar playerAvatar)
        {
            CurrentPlayerAvatarChanged.SafeInvoke(playerAvatar);
        }

        public void ReportDailyBonusCoinsCountChanged(int coinsCount)
        {
            DailyBonusCoinsCountChanged.SafeInvoke(coinsCount);
        }

        public void ReportAvailableMiningPiratesCountChanged(int availablePiratesCount)
        {
            AvailableMiningPiratesCountChanged.SafeInvoke(availablePiratesCount);
        }

        public void ReportAvailableShopItemsCountChanged(int availablaItemsChanged)
        {
            AvailableShopItemsCountChanged.SafeInvoke(availablaItemsChanged);
        }

        public void ReportNewsAmountChanged(int news)
        {
            NewsAmountChanged.SafeInvoke(news);
        }

        /// <summary>
        /// Raises IslandHasDamagedItemsChanged.
        /// </summary>
        public void ReportIslandHasDamagedIslandState(bool hasDamagedItems)
        {
            IslandHasDamagedItemsChanged.SafeInvoke(hasDamagedItems);
        }

        /// <summary>
        /// The server response object is forwarded as is.
        /// </summary>
        public void ReportPirateAvatarBought(BuyPirateAvatarResponse buyPirateAvatarResponse)
        {
            PirateAvatarBought.SafeInvoke(buyPirateAvatarResponse);
        }

        public void ReportTopMenuOpenStateChange(bool isOpen)
        {
            TopMenuOpenStateChange.SafeInvoke(isOpen);
        }

        public void ReportWheelInitiated()
        {
            WheelInitiated.SafeInvoke();
        }

        public void ReportFloatingBottleClicked()
        {
            FloatingBottleClicked.SafeInvoke();
        }

        public void ReportUpdateRemaningVideosToday()
        {
            UpdateRemaningVideosToday.SafeInvoke();
        }

        /// <summary>
        /// Raised for both outcomes; listeners must check wasSuccessful.
        /// </summary>
        public void ReportInAppPurchaseComplete(bool wasSuccessful)
        {
            InAppPurchaseComplete.SafeInvoke(wasSuccessful);
        }

        public void ReportPopupClosedClicked()
        {
            PopupClosedClicked.SafeInvoke();
        }

        public void ReportFacebookInviteFullPopupShown()
        {
            FacebookInviteFullPopupShown.SafeInvoke();
        }

        public void ReportFacebookConnectClicked()
        {
            FacebookConnectClicked.SafeInvoke();
        }

        public void ReportPromotinalNavButtonHideRequest()
        {
            PromotinalNavButtonHideRequest.SafeInvoke();
        }

        public void ReportPromotinalNavButtonShowRequest()
        {
            PromotinalNavButtonShowRequest.SafeInvoke();
        }

        public void ReportShowTopRightMenu()
        {
            ShowTopRightMenu.SafeInvoke();
        }

        public void ReportHideTopRightMenu()
        {
            HideTopRightMenu.SafeInvoke();
        }

        /// <summary>
        /// Raises ShieldsAtMax.
        /// </summary>
        public void ReportShieldAtMax()
        {
            ShieldsAtMax.SafeInvoke();
        }

        /// <summary>
        /// Raises SendForthShieldFlowFinished; the method spelling differs from the event's.
        /// </summary>
        public void ReportSendFourthShieldFlowFinished(bool wasSent)
        {
            SendForthShieldFlowFinished.SafeInvoke(wasSent);
        }

        public void ReportPremiumItemClicked(PremiumItem item)
        {
            PremiumItemClicked.SafeInvoke(item);
        }

        public void ReportForthShieldTabOpenStateChanged(bool isOpen)
        {
            ForthShieldTabOpenStateChanged.SafeInvoke(isOpen);
        }

        /// <summary>
        /// Passes whether the menu ended opened; MenuDragBegin carries no value.
        /// </summary>
        public void ReportMenuDragEnd(bool isMenuOpened)
        {
            MenuDragEnd.SafeInvoke(isMenuOpened);
        }

        public void ReportMenuDragBegin()
        {
            MenuDragBegin.SafeInvoke();
        }

        public void ReportAddMatieClicked()
        {
            AddMatieClicked.SafeInvoke();
        }
    }
}
