/*
 * Central event bus for gameplay and UI points such as popups, avatar changes, camera transitions,
 * tutorials, menus, purchases and shields. Every event has a Report method that takes the same
 * arguments in the same order, so producers report and any number of subscribers react. Several
 * report names differ from their events, for example ReportAbstractPopupDestoryed for
 * PopupDestoryed and ReportSendFourthShieldFlowFinished for SendForthShieldFlowFinished. Match
 * pairs by payload and meaning rather than by exact spelling.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using Web_Service.ServerObjects.DataObjects;
using System;
using System.Collections.Generic;

namespace PirateKings.Game.Events
{
    public interface IPirateKingsGameplayEventBus
    {
        event Action IncentiveChestUiTrigger;
        event Action DuplicatePopupClosed;
        /// <summary>
        /// The payload is the Type of the destroyed popup, so one subscription can filter by popup
        /// class. It is reported through ReportAbstractPopupDestoryed.
        /// </summary>
        event Action<Type> PopupDestoryed;
        event Action NewAvatarPopupOpened;
        event Action DuplicateAvatarPopupOpened;
        /// <summary>
        /// The bool is clickedUseNow, as named in ReportNewAvatarPopupClosed, and the second
        /// argument carries the received avatar's sequence data.
        /// </summary>
        event Action<bool, PirateAvatarReceiveSequenceData> NewAvatarPopupClosed;
        event Action<int> PlayerVisualCashAmountChanged;
        event Action<SetLanguageResponse> ServerLanguageSet;
        event Action<int> DailyBonusCoinsCountChanged; 
        event Action<int> AvailableMiningPiratesCountChanged; 
        event Action<int> AvailableShopItemsCountChanged; 
        event Action<int> NewsAmountChanged;
        /// <summary>
        /// Reported through ReportIslandHasDamagedIslandState, whose bool tells whether the island
        /// has damaged items.
        /// </summary>
        event Action<bool> IslandHasDamagedItemsChanged; 
        /// <summary>
        /// Paired with CurrentPlayerAvatarChanged below: this event carries nothing, while the
        /// other carries the resulting PirateAvatar.
        /// </summary>
        event Action CurrentPlayerAvatarBeginChange; 
        event Action<PirateAvatar> CurrentPlayerAvatarChanged; 
        event Action PirateAvatarsInventoryReady; 
        event Action<float> BucketGoldLevelChanged; 
        event Action<string> SelectedPirateAvatarIconChanged; 
        event Action<string, bool, bool> PirateAvatarIconClicked; //when icon in bucket picker clicked id, isSelected, isAvailable
        event Action<string> PirateAvatarUseNowClicked; //user chose to select the avatar when it was newly revealed
        event Action<BuyPirateAvatarResponse> PirateAvatarBought; 
        /// <summary>
        /// The end event carries only the state reached. CameraTransitionStart carries the start
        /// state and then the end state, the order ReportCameraTransitionStart takes them.
        /// </summary>
        event Action<TransitionManager.TransitionState> CameraTransitionEnd; 
        event Action<TransitionManager.TransitionState, TransitionManager.TransitionState> CameraTransitionStart; 
        event Action MyIslandsTutorialStart; 
        event Action MyIslandsTutorialEnd; 
        event Action<string> AttackSequenceStarted;
        event Action<string> ViewIslandSequenceStarted;
        event Action<string> SetNewEnemyRequested; 
        /// <summary>
        /// The arguments are the old state and then the new one, as ReportTutorialStateChanged
        /// takes them.
        /// </summary>
        event Action<TutorialManager.TutorialState, TutorialManager.TutorialState> TutorialStateChanged; 
        /// <summary>
        /// Reported through ReportMyPiratesmenuPageBeginClose, whose name differs only in casing.
        /// </summary>
        event Action MyPiratesMenuPageBeginClose; 
        /// <summary>
        /// Carries the category the avatar was added to, followed by the avatar itself.
        /// </summary>
        event Action<PirateAvatarCategoryType, PirateAvatar> PirateAvatarAddedToCategory; 

        event Action FinishIslandSequenceStarted;

        event Action FinishIslandSequenceEnd;

        event Action<bool> TopMenuOpenStateChange;

        event Action WheelInitiated;

        event Action FloatingBottleClicked;

        event Action UpdateRemaningVideosToday;

        /// <summary>
        /// One event covers both outcomes. The bool is wasSuccessful, as passed to
        /// ReportInAppPurchaseComplete, so a subscriber that only cares about success has to test
        /// it.
        /// </summary>
        event Action<bool> InAppPurchaseComplete;

        /// <summary>
        /// Carries the purchased bundle items and whether the offer was a one-time offer.
        /// </summary>
        event Action<IList<BundleItem>, bool> SpecialOfferPurchased;

        event Action PopupClosedClicked;

        event Action FacebookInviteFullPopupShown;

        /// <summary>
        /// The entered and exited events share the CompletedIslandsTutorial.TutorialStates payload.
        /// The exited event carries the state being left, named currentState in its report method.
        /// </summary>
        event Action<CompletedIslandsTutorial.TutorialStates> CompletedIslandsTutorialStateEntered;

        event Action<CompletedIslandsTutorial.TutorialStates> CompletedIslandsTutorialCurrentStateExited;

        event Action FacebookConnectClicked;

        event Action<PremiumItem> PremiumItemClicked;

        /// <summary>
        /// Show and hide are separate events with no payload, so no argument carries the
        /// visibility.
        /// </summary>
        event Action PromotinalNavButtonHideRequest;

        event Action PromotinalNavButtonShowRequest;

        event Action ShowTopRightMenu;

        event Action HideTopRightMenu;

        /// <summary>
        /// Reported through ReportShieldAtMax, in the singular.
        /// </summary>
        event Action ShieldsAtMax;

        /// <summary>
        /// Reported through ReportSendFourthShieldFlowFinished. The bool is wasSent, which tells
        /// whether the shield went out when the flow ended.
        /// </summary>
        event Action<bool> SendForthShieldFlowFinished;

        event Action<bool> ForthShieldTabOpenStateChanged;

        /// <summary>
        /// MenuDragBegin has no payload. This end event's bool is isMenuOpened, which tells whether
        /// the drag left the menu open.
        /// </summary>
        event Action<bool> MenuDragEnd;

        event Action MenuDragBegin;

        event Action AddMatieClicked;

        void ReportSpecialOfferPurchased(IList<BundleItem> bundleItems, bool oneTimeOffer);

        void ReportCompletedIslandsTutorialStateEntered(CompletedIslandsTutorial.TutorialStates state);

        void ReportCompletedIslandsTutorialCurrentStateExited(
            CompletedIslandsTutorial.TutorialStates currentState);

        void ReportIncentiveChestUiTrigger();
        void ReportDuplicatePopupClosed();
        void ReportFinishIslandSequenceStarted();
        void ReportFinishIslandSequenceEnd();
        void ReportPirateAvatarAddedToCategory(PirateAvatarCategoryType category, PirateAvatar avatar);
        void ReportAbstractPopupDestoryed(Type typeOfPopup);
        void ReportNewAvatarPopupOpened();
        void ReportDuplicateAvatarPopupOpened();
        void ReportMyPiratesmenuPageBeginClose(); 
        void ReportNewAvatarPopupClosed(bool clickedUseNow, PirateAvatarReceiveSequenceData avatarData); 
        void ReportTutorialStateChanged(TutorialManager.TutorialState oldState, TutorialManager.TutorialState newState); 
        void ReportViewIslandSequenceStarted(string pirateAvatarId); 
        void ReportSetNewEnemyRequested(string pirateAvatarId); 
        void ReportAttackSequenceStarted(string avatarId);
        void ReportPlayerVisualCashAmountChanged(int newAmount); 
        void ReportServerLanguageSet(SetLanguageResponse response); 
        void ReportMyIslandsTutorialStart(); 
        void ReportMyIslandsTutorialEnd(); 
        void ReportCameraTransitionStart(TransitionManager.TransitionState startState, TransitionManager.TransitionState endState); 
        void ReportCameraTransitionEnd(TransitionManager.TransitionState currentState);
        void ReportPirateAvatarIconClicked(string avatarId, bool isSelected, bool isAvailable); 
        void ReportSelectedPirateAvatarIconChanged(string avatarId); 
        void ReportPirateAvatarUseNowClicked(string avatarId);
        void ReportPirateAvatarsInventoryReady();

        void ReportBucketGoldLevelChanged(float level);

        void ReportCurrentPlayerAvatarBeginChange();

        void ReportCurrentPlayerAvatarChanged(PirateAvatar playerAvatar);

        void ReportDailyBonusCoinsCountChanged(int coinsCount);

        void ReportAvailableMiningPiratesCountChanged(int availablePiratesCount);

        void ReportAvailableShopItemsCountChanged(int availablaItemsChanged);
        void ReportNewsAmountChanged(int news);

        void ReportIslandHasDamagedIslandState(bool hasDamagedItems);

        void ReportPirateAvatarBought(BuyPirateAvatarResponse buyPirateAvatarResponse);

        void ReportTopMenuOpenStateChange(bool isOpen);

        void ReportWheelInitiated();

        void ReportFloatingBottleClicked();

        void ReportUpdateRemaningVideosToday();

        void ReportInAppPurchaseComplete(bool wasSuccessful);

        void ReportPopupClosedClicked();

        void ReportFacebookInviteFullPopupShown();

        void ReportFacebookConnectClicked();

        void ReportPromotinalNavButtonHideRequest();
        void ReportPromotinalNavButtonShowRequest();

        void ReportShowTopRightMenu();
        void ReportHideTopRightMenu();

        void ReportShieldAtMax();

        void ReportSendFourthShieldFlowFinished(bool wasSent);

        void ReportPremiumItemClicked(PremiumItem item);

        void ReportForthShieldTabOpenStateChanged(bool isOpen);

        void ReportMenuDragEnd(bool isMenuOpened);

        void ReportMenuDragBegin();

        void ReportAddMatieClicked();
    }
}
