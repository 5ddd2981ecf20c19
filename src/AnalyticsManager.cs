/*
 * Collects gameplay, store, social and session analytics into named events and player-profile
 * updates, and hands them to whichever senders Init registers. Callers use the Log* methods, which
 * build a parameter dictionary keyed by enum member names and raise OnEvent or OnStopTimedEvent.
 * Profile changes go out as IAnalyticsSyncRequest objects through OnDataSyncRequest. Init must run
 * after login before anything reaches a sender, and it adds OnPreEvent ahead of the senders, so
 * each event first refreshes the shared SuperProperties dictionary with current balances and
 * flags. Many methods share static counters and flags that one call sets and a later call reads
 * and resets, such as session totals, attack and steal timers, daily-bonus state and the
 * gift-screen tally.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Managers.Analytics;
using MideRel;
using MideRel.Extensions;
using PirateKings;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Framework.Services;
using PirateKings.Framework.DataTypes;
using PirateKings.Managers;
using PirateKings.Managers.Analytics;
using PirateKingsConfigurationEditor;
using UnityEngine;
using Assets.Scripts.Web_Service;
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.Responses;

/// <summary>
/// All state lives in static fields, so there is one tracker for the whole running game. The public
/// delegates start empty and the Log methods check them for null, so events logged before Init
/// registers a sender are not delivered unless other code has subscribed to those delegates
/// directly.
/// </summary>
public static class AnalyticsManager
{
    #region Enums
    /// <summary>
    /// Members are sent as their ToString names, for example as the Facebook button id, the popup
    /// action taken or the daily spin button. Renaming a member therefore changes the string that
    /// gets reported, even though the code still compiles.
    /// </summary>
    public enum ExtraData
    {
        AttackScreen,
        LeaderBoard,
        Error,
        Login,
        OutOfSpinsPopup,
        AfterFacebookConnect,
        DailySpinButton,
        DailySpinHandle,
        AttackFbConnect,
        LeaderBoardFbConnect,
        PaytableFbConnect,
        SettingsFbConnect,
        ProfileFbConnect,
        MatiesFbConnect,
        FbConnectGeneralButton,
        ProfileInviteBtn,
        NoFriendsInviteBtn,
        PopupCanceled,
        BuyCash,
        BuySpins,
        DisconnectFromFb,
        ConnectToFb,
        ResetPlayer,
        PopupClosed,
        Empty,
        SpinBar,
        Menu,
        GUI,
        PromotionalPopup,
        OpenedOfferwall,
        GotVideoLimit,
        UseAvatar,
        ClaimPirateCredits,
        PermissionsGranted,
        PermissionsDenied,
        OutOfSpinsFbConnect,
        WatchVideo,
        Maties,
        DailySpinCoin,
        AskAttackMenu,
        AskIslandMenu,
        InviteNoFriendsAttackMenu,
        InviteNoFriendsIslandMenu,
        NoVideosLeft,
        CloseButton,
    }

    public enum MenuButtonTrigger
    {
        Banner,
        MenuButton,
    }

    /// <summary>
    /// Events that carry no parameters. LogSimpleEvent sends the member name as the event id.
    /// Tutorial_Started and the two Store_View pages are also started as timed events, which a
    /// later EndSimpleTimedEvent with the same member stops.
    /// </summary>
    public enum SimpleEventType
    {
        Tutorial_Started,
        Tutorial_First_Time_On_Island,
        Tutorial_First_Time_In_Shop,
        Tutorial_First_Time_Return_To_Wheel,
        Tutorial_View_Island,
        Out_Of_Spins,
        Daily_Bonus_Open_PayTable,
        Daily_Bonus_Buy_Coins_Clicked,
        Attack_Open_Revenge_List,
        Attack_Open_Friends_List,
        Store_View_Cash_Page,
        Store_View_Spins_Page,
        Rating_User_Canceled,
        LeaderBoard_Open,
        Code_Invite_Open,
    }

    /// <summary>
    /// Ids for events that carry a parameter dictionary. GetEventName returns the member name
    /// exactly as written. LogSpin also builds ids at run time by appending a spin number to
    /// General_Total_Spins, for example General_Total_Spins_100.
    /// </summary>
    public enum ComplexEventType
    {
        LeaderBoard_Close,
        General_Total_Spins,
        Shop_Item_Bought,
        Shop_Item_Fixed,
        Tutorial_Enter_Name,
        Tutorial_Shop_Item_Bought,
        Tutorial_Shop_Item_Fixed,
        Out_Of_Spins_Popup_Buy_Item,
        FB_Connect_Button_Clicked,
        FB_Connect_User_Gave_Permissions,
        FB_Connect_Premissions_Canceled,
        FB_Connect_Connection_Error,
        InApp_Purchase_Popup_Opened,
        InApp_Purchase_Canceled,
        InApp_Purchase_Fail,
        InApp_Purchase_Approved,
        Daily_Bonus_Enter_Scene,
        Daily_Bonus_Exit_Scene,
        Daily_Bonus_Start_Spin,
        Daily_Bonus_Locked_Chest_Clicked,
        Attack_End,
        Attack_View_Island,
        Steal_End,
        Steal_Start,
        LeaderBoard_View_Island,
        Invite_Close,
        Invite_Show_FB_Popup,
        Invite_FB_Invites_Sent,
        Invite_FB_Invites_Canceled,
        Other_On_Error,
        Store_Close,
        Wheel_Spin,
        Popup_Opened,
        Popup_Closed,
        Attack_Start,
        Profile_Avatar_Flag_Change,
        Store_Open,
        General_End_Session,
        General_New_Session,
        General_Move_To_New_Island,
        Tutorial_Ended,
        Rating_User_Rated,
        Promo_Popup_Opened,
        Promo_Popup_Closed,
        Claim_Cash,
        Pirate_Bought,
        Incentive_End,
        AutoSpin_Start,
        AutoSpin_End,
        Set_AppLanguage,
        Receive_Chest,
        Avatar_Change,
        Promo_Popup_Failed,
        FB_Status_Changed,
        Incentive_Closed,
        Shop_Open,
        News_Open,
        Settings_Open,
        Share,
        Out_Of_Spins_Flow_Start,
        Enter_Game_Center,
        Gift_Screen_Open,
        Gift_Send_Screen_Open,
        Gifts_Sent,
        Gift_Claimed,
        Gift_Screen_Close,
        Shield_Send_Screen_Closed,
        Shield_Screen_Closed,
        Maties_Send_Screen_Open,
        ShareMyCode_Clicked,
        FriendByCode_Sent,
        MyMaties_Screen_Open,
        Maties_Approved,
        Maties_Declined,
        Maties_Remove,
        MyMaties_Screen_Close,
        Maties_Requests,
    }

    /// <summary>
    /// Player profile property names. The member name itself is the key in SuperProperties and in
    /// sync requests, so members such as name and created go out lowercase, and FB_Gender or
    /// Version_Code keep their underscores, exactly as spelled here.
    /// </summary>
    public enum PlayerData
    {
        name,
        PublicID,
        LatestProfile,
        TotalSessions,
        TotalInvitesSent,
        TotalSpins,
        ApplicationPlatform,
        iPhoneGeneration,
        SystemLanguage,
        OperatingSystem,
        LatestVersion,
        Profile,
        Version,
        PlayedVersions,
        Transactions,
        created,
        ConnectedToFb,
        TotalStars,
        TotalDailySpins,
        TotalChestsOpened,
        TestID,
        LatestTest,
        IslandID,
        UserIslandLevel,
        PreloadConnectedToFb,
        IsOrganic,
        AdsNetwork,
        AdsReference,
        AdsDeepLink,
        AdsSubPublisher,
        CreationDate,
        IsViral,
        CKID,
        FB_Gender,
        FB_Birthday,
        FB_Location,
        FB_ThirdPartyId,
        FB_MinAge,
        FB_MaxAge,
        NotificationsAttackStealDisabled,
        NotificationsGeneralDisabled,
        CashBalance,
        SessionNumber,
        StarBalance,
        ShieldBalance,
        PirateBalance,
        SpinsAmount,
        SpinsBalance,
        BucketBalance,
        SaleLive,
        SaleCashPackage,
        SaleSpinPackage,
        SaleButtonLive,
        SaleButtonWithTimer,
        SaleTimerLeft,
        AndroidDevice,
        UserCashRate,
        RemainingIslands,
        ads_AppsFlyerId,
        AutoSpinDisabled,
        AppLanguage,
        AvatarBalance,
        AvatarName,
        AvatarCollected,
        Latest_IDFA,
        Latest_AdvID,
        AdvertisingID_List,
        IDFA_List,
        Version_Code,
        PirateCredits,
        ItemBalance,
        FB_FriendPermissions,
        UserProfile,
        CashWheelPU,
        SpinBarPU,
        FasterSpinRegPU,
        MinersPU,
        JellyId,
        Gifts_Num_new,
        Total_Gifts_Claimed,
        T_Friends_FB_Playing,
        T_Friends_FB_Inviteable,
        T_Friends_InGame,
    }

    /// <summary>
    /// Kinds of profile update. In the code shown, requests are built through
    /// AnalyticsSyncRequestFactory with CreateSet, CreateSetOnce, CreateAdd and CreateUnion, which
    /// match four of these kinds. OnPlayerDataChangeDelegate receives one of them together with its
    /// key–value pairs.
    /// </summary>
    public enum PlayerDataAction
    {
        Set,
        Set_Once,
        Add,
        Append,
        Union
    }

    public enum ChestType
    {
        Wooden,
        Golden,
        Avatar,
        Pearl,
    }

    public enum ChestTrigger
    {
        VideoAd,
        DailyBonusScreen,
        IslandCompleted,
        AvatarChestBought,
        TutorialAvatarChest,
        AvatarChestToken,
        AvatarCreditsClaimed,
    }

    /// <summary>
    /// Parameter keys for event dictionaries. GetParamName returns the member name unchanged, so
    /// irregular spellings such as sendableID, remainingVideoBonuses and RecieverPublicID are sent
    /// exactly like that. Renaming a member changes the key seen downstream.
    /// </summary>
    public enum AnalyticsParams
    {
        UserPlaceInGlobalLeaderboard,
        UserPlaceInFriendsLeaderboard,
        UserPlaceInLeaderboard,
        SeenAllLists,
        InAppTrigger,
        InAppTriggerData,
        VideoOfferRequested,
        VideoOfferAvailable,
        VideoOfferComplete,
        VideoOfferOpportunity,
        VideoOfferOpportunityInSession,
        CoinsBalance,
        DailyBonusSlotMachinePrize,
        DailyBonusChestPrize,
        EventNumber,
        IslandLevel,
        AttackIslandLevel,
        StealIslandLevel,
        IslandItemType,
        AttackItemType,
        IslandItemLevel,
        AttackItemLevel,
        IslandItemId,
        AttackItemId,
        AttackDuration,
        AttackedUserStars,
        AttackOpenFriendsList,
        AttackOpenRevengeList,
        AttackViewIsland,
        StoreItemId,
        InAppItemId,
        FbButtonId,
        Trigger,
        DailyHasFreeSpin,
        DailyCanOpenChest,
        DailyUsedFreeSpin,
        DailyOpenedChest,
        DailyIsFreeCoin,
        DailySpinButtonId,
        DailyLockedChestNumberOfDaysLeft,
        AttackedUserType,
        AttackResult,
        WasAfterDisconnection,
        UserStars,
        StealIslandId,
        StealFromTalviVo,
        LeaderboardUserType,
        PlaceInLeaderboard,
        InviteButtonId,
        InviteSent,
        NumberOfInvites,
        ErrorId,
        TotalInAppItemsBought,
        SpinResult,
        SpinId,
        PopupType,
        PopupTrigger,
        Condition,
        StackTrace,
        ErrorType,
        PopupActionTaken,
        InAppItemType,
        InAppData,
        FlagId,
        StoreOpenTrigger,
        StoreEligible,
        SessionLength,
        TotalSpinsInSession,
        AmountStolen,
        StolenFromFriend,
        StealDuration,
        SpinsAmount,
        TotalCashEarned,
        CashEarnedFromSlotMachine,
        CompleteIslandLevel,
        CashLeft,
        RatingValue,
        InvitedAll,
        PlayerHasName,
        InAppItemPrice,
        InAppItemOldPrice,
        InAppItemAmount,
        InAppDiscountPrecent,
        InAppFreeAmount,
        DefaultNameSkipped,
        PromoPopupId,
        PromoActionType,
        PromoTrigger,
        PromoActionTaken,
        PromoTimeInPop,
        SpinAmountStart,
        SrcScene,
        IsItemFix,
        IslandItemPrice,
        IslandAllItemsLevel,
        DefaultNameChanged,
        ShieldAmountStart,
        CashRateStart,
        PirateAmountStart,
        TotalClaimsInSession,
        TotalCashClaimed,
        ClaimAmount,
        CashBucketCapacity,
        IsBucketFullAtClaim,
        PirateIslandLevel,
        PirateLevel,
        PiratePrice,
        PirateCashRate,
        ExtraData,
        PublicID,
        TargetID,
        PromotionalExtraData,
        PredictedAmountStolen,
        StoreTriggerData,
        InAppItemSrc,
        PushNotificationId,
        AutoSpinID,
        TotalAutoSpinUsed,
        AutoSpinStopbyUser,
        ContinuousPress,
        AppLanguage,
        ConnectedToGC,
        PrizeType,
        ChestType,
        ChestTrigger,
        IsAvatarDuplicate,
        AvatarName,
        PreviousAvatarName,
        ChestID,
        PrizeAmount,
        ChestPrice,
        PopupTriggerData,
        PromoFailType,
        AdvertiserID,
        DailyOpenedPayTable,
        AvatarCreditsGained,
        DidFacebookConnection,
        GrantFriendPermissions,
        DisconnectFromFacebook,
        RemoveFriendPermissions,
        AvatarCreditsClaimed,
        IncentiveTrigger,
        Browser,
        FB_FriendPermissions,
        IncentiveProvider,
        RemoteUserID,
        IncentiveComplete,
        FB_MinAge,
        FB_MaxAge,
        UserCashRate,
        IsMine,
        NewsViewed,
        PreLoginMenuDuration,
        PreLoginLoadingDuration,
        VideosWatched,
        VideoAvailable,
        MainVideoCap,
        MainMenuCap,
        OutOfSpinsCap,
        DailyBonusCap,
        StoreType,
        InAppMultiplier,
        InAppPUDuration,
        remainingVideoBonuses,
        GiftOpenTrigger,
        Sendable_IDs,
        Sendable_ID,
        Screen_State,
        GiftableFriends,
        Number_Gifts_Sent,
        Sent_All,
        GiftID,
        Gift_Type_Amount,
        Gift_Amount,
        Sender_Public_ID,
        Total_Claimed_Gifts,
        Total_Sent_Gifts,
        Total_Friend_Sent,
        Gift_Total_spins_claimed,
        Gift_Total_cash_claimed,
        Gift_Total_shields_claimed,
        Gift_Total_coins_claimed,
	    sendableID,
        Gift_New,
        Search,
        RecieverPublicID,
        UseRv,
        ShieldActionType,
        LinkID,
        ButtonID,
        MatiesSrc,
        NewRequests,
        PendingRequests,
        ScreenState,
        TotalMaties,
        InAppItemTypeAmount,
        SpecialOfferID,
        SpecialOfferTimer,
    }

    /// <summary>
    /// Numbering starts at 1, so Cash is 1, Spins 2, Stars 3, Shields 4, Bonus_Coins 5, Avatar 6
    /// and SpecialAvatar 7. A zero value of this type matches no member. LogReceivedChest treats
    /// Avatar and SpecialAvatar as avatar prizes.
    /// </summary>
    public enum PrizeType
    {
        Cash = 1,
        Spins,
        Stars,
        Shields,
        Bonus_Coins,
        Avatar,
        SpecialAvatar
    }

    /// <summary>
    /// These are the handler signatures that RegisterAnalyticsSender connects. An event handler
    /// receives the event id, a flag saying whether the event is timed, and an optional parameter
    /// dictionary that is null for simple events.
    /// </summary>
    public delegate void OnEventDelegate(string eventId, bool isTimed, Dictionary<string, object> parameters = null);
    public delegate void OnStopTimingEventDelegate(string eventId, Dictionary<string, object> parameters = null);
    public delegate void OnPlayerDataChangeDelegate(PlayerDataAction action, Dictionary<string, object> parameters);
    public delegate void OnPlayerTransactionDelegate(DateTime time, float price);
    #endregion
    #region Constants

    public const string ORGANIC_REFERRAL_VALUE = "Mob :: Brand";

    /// <summary>
    /// InitializeUserTrackingProperties treats referral data as organic when this key maps to
    /// REFERRAL_ORGANIC_VALUE. CreatePlayerTrackingDataSetRequest skips this key when it forwards
    /// the remaining referral entries, so the status is sent only once, as IsOrganic.
    /// </summary>
    public const string REFERRAL_ORGANIC_KEY = "af_status";
    public const string REFERRAL_ORGANIC_VALUE = "Organic";

    #endregion
    #region Events
    /// <summary>
    /// These are multicast hooks that carry every event and profile update. Init adds OnPreEvent to
    /// OnEvent before any sender. Delegates run in the order they were added, so the super
    /// properties are refreshed before each sender's handler sees the event.
    /// </summary>
    public static OnEventDelegate OnEvent;
    public static OnStopTimingEventDelegate OnStopTimedEvent;
    public static OnPlayerDataChangeDelegate OnPlayerDataChange;
    public static Action<IAnalyticsSyncRequest> OnDataSyncRequest;
    public static OnPlayerTransactionDelegate OnPlayerTransaction;
    #endregion
    #region Fields
    /// <summary>
    /// Set at the end of the first Init that receives a non-null login response. Later Init calls
    /// check it and skip sender registration, so no handler is added twice. SetAttributionData
    /// refuses to run while it is false.
    /// </summary>
    private static bool _isInitialized;
    // A flag to tell us we can collect and send tracking ids for Analytics
    private static bool _didSetUserTrackingProperties;

    /// <summary>
    /// Total cash passed to AddEarnings since the last LogSession, from any source. It is reported
    /// as TotalCashEarned when the session ends.
    /// </summary>
    private static int _cashEarned;

    /// <summary>
    /// The slot-machine share of this session's earnings. LogSession zeroes it. It is reported both
    /// in the end-session event and in the daily bonus exit event as CashEarnedFromSlotMachine.
    /// </summary>
    private static int _cashEarnedFromSlotinSession;
    /// <summary>
    /// The two list flags are set by LogAttackOpenedFriends and LogAttackOpenedRevenge, then read
    /// and cleared by LogAttackEnded. Each flag therefore covers only the lists opened since the
    /// previous attack ended.
    /// </summary>
    private static bool _attackOpenFriendsList;
    private static bool _attackOpenRevengeList;
    /// <summary>
    /// Raised by LogIncentiveEnd when a completed incentive has the Steal trigger. The next
    /// LogStealEnded consumes it and adds UseRv.
    /// </summary>
    private static bool _isStealRvHintUsed;
    private static string _trackingData;
    /// <summary>
    /// Approved purchases counted by LogInAppEvent. LogStoreOpen zeroes it. Both LogStoreClose and
    /// LogPowerUpStoreClose report it, so opening the power-up store does not restart the count.
    /// </summary>
    private static int _totalInAppItemsBought;

    /// <summary>
    /// Invites sent through Facebook since the last LogInvitePopupClosed, which reports the total
    /// and zeroes it.
    /// </summary>
    private static int _totalInvitesSent;

    /// <summary>
    /// Power-up details recorded by LogInAppMultiplierAndDuration. They are attached to every
    /// in-app event while positive, and cleared once a purchase is approved, canceled or fails.
    /// </summary>
    private static float _inAppMultiplier;
    private static int _inAppPUDuration;

    /// <summary>
    /// The attribution dictionary kept from InitializeUserTrackingProperties, so that a later first
    /// Init can still build the tracking request from it.
    /// </summary>
    private static Dictionary<string, string> _referralData;

    /// <summary>
    /// The feature flag and the four cached power-ups are filled by GetPowerUPs. Until that method
    /// runs, the flag stays false and OnPreEvent adds no power-up properties.
    /// </summary>
    private static bool _powerUpfeatureflag;
    private static TimedPowerup _cashMultiplier;
    private static TimedPowerup _spinRegeneration;
    private static TimedPowerup _spinCap;
    private static PowerupBase _minersSpeed;
    /// <summary>
    /// The trigger and source scene remembered at store open, so that the matching close event can
    /// repeat them.
    /// </summary>
    private static PowerUpStoreOpenTrigger _powerUpStoreOpenTrigger;
    private static string _storeSourceState;

    /// <summary>
    /// OnServerChange picks one of these two tokens for Mixpanel, depending on whether the current
    /// client configuration is production.
    /// </summary>
    private const string MIXPANEL_PROD_KEY = "YOUR_MIXPANEL_PROD_TOKEN";
    private const string MIXPANEL_DEV_KEY =  "YOUR_MIXPANEL_DEV_TOKEN";

    #endregion

    #region Daily bonus properties
    /// <summary>
    /// This class only ever sets the flag to true and never clears it, so the locked-chest click is
    /// logged at most once per run of the game.
    /// </summary>
    private static bool _lockedChestClicked;
    /// <summary>
    /// Set during a daily bonus visit by LogDailyChestOpened and LogDailySpin. LogDailyBonusExit
    /// reports both flags and then clears them for the next visit.
    /// </summary>
    private static bool _openedChest;

    private static bool _usedFreeCoin;

    /// <summary>
    /// Cleared by LogDailyBonusEnter and raised by DailyBonusVideoIsAvailable. It is reported as
    /// VideoAvailable when the player leaves the daily bonus.
    /// </summary>
    private static bool _videoAvailable;

    /// <summary>
    /// Completed slot-machine incentives since the last daily bonus enter, counted by
    /// CheckForDailyBounusVideo.
    /// </summary>
    private static int _videosWatchedInDailyBounsSession = 0;

    // FB Connection properties
    private static ExtraData _latestFbButtonType;
    #endregion

    // Session properties
    private static DateTime _sessionStartDate;
    /// <summary>
    /// Event counter that OnPreEvent stamps on each event as EventNumber. Init resets it to 0, so
    /// the first event after each login is numbered 0, the next 1, and so on.
    /// </summary>
    private static int _sessionSequence = -1;

    /// <summary>
    /// Incremented by LogSpin. It is zeroed by LogSession and also by LogEndSession after the value
    /// is sent.
    /// </summary>
    private static int _totalSpinsInSession;

    private static int _totalFriendsToInvite;

    /// <summary>
    /// Spin balance captured by LogSession and reported as SpinAmountStart at session end.
    /// </summary>
    private static int _spinsAtSessionsStart;

    /// <summary>
    /// Unity Time.time, in seconds, when the attack started. LogAttackEnded subtracts it from the
    /// current time to get the attack duration.
    /// </summary>
    private static float _timeStartedAttack;

    /// <summary>
    /// Set by LogAttackViewIsland, then reported and cleared by LogAttackEnded.
    /// </summary>
    private static bool _attackViewIsland;

    /// <summary>
    /// Start time for the steal duration, captured by LogStealStarted. The field below it holds the
    /// shield balance taken at session start.
    /// </summary>
    private static float _stealStartTime;
    private static int _shieldAmountStart;
    /// <summary>
    /// The organic result computed by InitializeUserTrackingProperties. It is reused when Init
    /// sends the tracking request later.
    /// </summary>
    private static bool _isOrganic;

    // CashRate
    private static int _cashRateStart;

    // Claim cash
    private static int _totalClaimAmount;
    /// <summary>
    /// Claim count and claimed cash, added up by LogCashClaim, zeroed together in LogSession and
    /// reported in the end-session event.
    /// </summary>
    private static int _totalClaims;

    /// <summary>
    /// Per daily-bonus visit. ResetDailyEarnings clears both on enter, and they are reported as
    /// DailyBonusSlotMachinePrize and DailyBonusChestPrize on exit.
    /// </summary>
    private static int _cashEarnedFromSlotinScene;
    private static int _dailyChestEarnings;

    /// <summary>
    /// The caller sets one of these just before calling LogMatiesApproved, LogMatiesDeclined or
    /// LogMateyRemoved. That method sends the value as RemoteUserID and then sets it back to null.
    /// </summary>
    public static string ApprovedMatieSecretKey;
    public static string DeclinedMatieSecretKey;
    public static string RemovedMatieSecretkey;

    /// <summary>
    /// Keeps "super properties" so they'll be sent with every event.
    /// </summary>
    public static Dictionary<string, object> SuperProperties = new Dictionary<string, object>();

    /// <summary>
    /// Written from outside the class but read only here, by SendEndSession. LogSession resets it
    /// to false at the start of each session.
    /// </summary>
    public static bool IsAutoSpinContinuousPress { private get; set; }

    #region Gifting

    /// <summary>
    /// Gift box ids filled by SetGiftsSendableIds. They are attached as an array to the gift screen
    /// open and close events, and stay null until that method has run.
    /// </summary>
    public static string[] SendableIds { get; private set; }

    /// <summary>
    /// Set by gifting screens before the matching Log call. LogGiftScreenOpen and
    /// LogGiftSendScreenOpen send the trigger and the screen state by name, as they stand at that
    /// moment.
    /// </summary>
    public static PirateKings.Managers.Analytics.GiftOpenTriggerType GiftOpenTrigger { get; set; }

    public static GiftSendScreenState GiftSendScreenState { get; set; }

    /// <summary>
    /// Recomputed by SetNumOfGiftableFriends as the number of friends not yet sent a gift.
    /// NumberOfFriends below it only appears in the trace log message.
    /// </summary>
    public static int NumberOfGiftableFriends { get; set; }

    public static int NumberOfFriends { get; set; }

    /// <summary>
    /// Set by CountNumberOfNewGifts and sent as Gift_New when the gift screen opens.
    /// </summary>
    public static int NumberOfNewGifts { get; set; }

    public static bool GiftingSentAll { get; set; }

    public static int NumberofGiftsSent { get; set; }

    /// <summary>
    /// The tally is replaced by each LogGiftScreenOpen, updated by LogGiftsSent and by claimed
    /// gifts, and read by LogGiftScreenClose. It starts null, so these methods need a prior screen
    /// open.
    /// </summary>
    private static GiftScreenCloseData _giftScreenCloseData;
    #endregion

    #region Premium Store

    /// <summary>
    /// The open-time store data, which may be null. It is kept until LogStoreClose reads its
    /// opening trigger and extra data.
    /// </summary>
    private static PremiumStoreAnalytics _premiumStoreAnalyticsData;

    #endregion
    #region Properties
    /// <summary>
    /// True after each successful Init and false again once SetAttributionData has sent its data,
    /// so attribution goes out once per login.
    /// </summary>
    public static bool CanSetAttributionData { get; private set; }

    public static bool IsInitialized { get { return _isInitialized; } }

    /// <summary>
    /// Indicates if the Daily bonus pay table was opened
    /// </summary>
    public static bool DailyBounsOpenPayTable { get; set; }

    /// <summary>
    /// Both values come from the login response in Init. DistinctID is the response key, which is
    /// also written once to the profile as CKID.
    /// </summary>
    public static string DistinctID { get; private set; }
    public static string PublicIP { get; private set; }

    /// <summary>
    /// This property indicates the ANALYTICS island level of the user.
    /// Use this property to attach an island level to an event that uses it. (NOT FOR GENERAL SENDING OF ISLAND LEVEL). 
    /// Setting this value is mainly for sendings IDs of islands which are not for the current island that the user is playing in.
    /// </summary>
    public static int CurrentUserIsland { get; set; }

    /// <summary>
    /// This property represents the user browserType and version. Example: Safari 537,
    /// </summary>
    public static string BrowserTypeVersion { get; set; }

    #endregion

    #region Initialize Functions
    /// <summary>
    /// Use this functions to initialize user tracking data like Fb Connection status, referral data, session numbers, etc...
    /// </summary>
    /// <param name="referralData">User attribution data</param>
    public static void InitializeUserTrackingProperties(Dictionary<string, string> referralData)
    {
        // Only the first call has any effect; later calls return before the stored referral data
        // or the organic flag change.
        if (_didSetUserTrackingProperties)
        {
            return;
        }

        _didSetUserTrackingProperties = true;
        _referralData = referralData;
        // A missing dictionary counts as organic. Example: {af_status: Organic} gives true. An
        // af_status with any other value, or no af_status key at all, gives false, and the other
        // entries are later forwarded as profile fields.
        _isOrganic = _referralData == null || (_referralData.ContainsKey(REFERRAL_ORGANIC_KEY) && _referralData[REFERRAL_ORGANIC_KEY].Equals(REFERRAL_ORGANIC_VALUE));
 
        // The set-once request is sent here if Init has already run. Otherwise the first Init
        // sends it.
        if (_isInitialized)
        {
            IAnalyticsSyncRequest request = CreatePlayerTrackingDataSetRequest(_isOrganic, _referralData);
            SyncAnalyticsData(request);
        }
    }

    /// <summary>
    /// Adds all five handlers of one sender to the shared delegates, so that sender receives every
    /// event, timed-event stop, profile change, transaction and sync request. A second registration
    /// of the same sender would deliver everything to it twice, so Init only calls this on its
    /// first run.
    /// </summary>
    private static void RegisterAnalyticsSender(AbstarctAnalyticsSender toRegister)
    {
        OnEvent += toRegister.OnEvent;
        OnStopTimedEvent += toRegister.OnStopTimedEvent;
        OnPlayerDataChange += toRegister.OnPlayerDataChange;
        OnPlayerTransaction += toRegister.OnPlayerTransaction;
        OnDataSyncRequest += toRegister.OnDataSyncRequested;
    }

    /// <summary>
    /// Reports a promotional popup that failed to show. The popup and trigger enums are sent by
    /// name; the failure reason and extra data are sent exactly as given.
    /// </summary>
    public static void LogPromoPopupFailed(string popupId, PromotionalPopupType popupType, PromoPopupTriggerType promoTrigger, string promoFailReason, string extraData)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PromoPopupId)] = popupId;
        parameters[GetParamName(AnalyticsParams.PromoActionType)] = popupType.ToString();
        parameters[GetParamName(AnalyticsParams.PromoTrigger)] = promoTrigger.ToString();
        parameters[GetParamName(AnalyticsParams.PromoFailType)] = promoFailReason;
        parameters[GetParamName(AnalyticsParams.ExtraData)] = extraData;
        LogComplexEvent(ComplexEventType.Promo_Popup_Failed, false, parameters);
    }

    /// <summary>
    /// The same popup id, type and trigger keys as the failure and close events, so the three promo
    /// events can be matched up.
    /// </summary>
    public static void LogPromoPopupOpened(string popupId, PromotionalPopupType popupType, PromoPopupTriggerType trigger, string extraData)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PromoPopupId)] = popupId;
        parameters[GetParamName(AnalyticsParams.PromoActionType)] = popupType.ToString();
        parameters[GetParamName(AnalyticsParams.PromoTrigger)] = trigger.ToString();
        parameters[GetParamName(AnalyticsParams.ExtraData)] = extraData;
        LogComplexEvent(ComplexEventType.Promo_Popup_Opened, false, parameters);
    }

    public static void LogPromoPopupClosed(string popupId, PromotionalPopupType popupType, PromoPopupTriggerType trigger, PromoPopupActionTakenType actionTaken, float showTime, string extraData)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PromoPopupId)] = popupId;
        parameters[GetParamName(AnalyticsParams.PromoActionType)] = popupType.ToString();
        parameters[GetParamName(AnalyticsParams.PromoTrigger)] = trigger.ToString();
        parameters[GetParamName(AnalyticsParams.PromoActionTaken)] = actionTaken.ToString();
        // Time in the popup is floored to whole seconds, so 4.9 becomes 4. The extra data goes
        // under PromotionalExtraData here, while the opened and failed events use ExtraData.
        parameters[GetParamName(AnalyticsParams.PromoTimeInPop)] = Mathf.FloorToInt(showTime);
        parameters[GetParamName(AnalyticsParams.PromotionalExtraData)] = extraData;
        LogComplexEvent(ComplexEventType.Promo_Popup_Closed, false, parameters);
    }

    private static void OnServerChange()
    {
        // Called once by the first Init and again whenever the client's server changes, so the
        // Mixpanel token always follows the current production setting.
        Mixpanel.Token = PirateKingsClientMasterConfiguration.Instance.IsProduction ? MIXPANEL_PROD_KEY : MIXPANEL_DEV_KEY;
    }

    public static void Init(LoginResponse loginResponse)
    {
        // Session sequence
        _sessionSequence = 0;

        if (loginResponse == null)
        {
            return;
        }

        // Sender registration happens once per run of the game. Later logins go straight to
        // rebuilding the super properties and sending profile requests.
        if (_isInitialized != true)
        {
            // Parsing toggle sender
            bool isMixpanelEnabled = "1".Equals(loginResponse.GetDynamicParameterByName(DynamicParameterStrings.IS_MIXPANEL_ENABLED, "1"));

            string sqsTrackingUrl = loginResponse.GetDynamicParameterByName(DynamicParameterStrings.SQS_TRACKING_URL, null);
            
            // Added before any sender so it runs first for each event. With no sender enabled,
            // events still update the super properties but reach no one.
            OnEvent += OnPreEvent;

            if (isMixpanelEnabled)
            {
                Debugger.Log("Registering events to MixPanel", Debugger.LogLevelType.Log);
                RegisterAnalyticsSender(new MixPanelSender());
            }
            
            // The SQS sender is registered only when the server supplies a non-empty tracking URL,
            // and it receives that URL. Both senders can be active at the same time.
            if (!string.IsNullOrEmpty(sqsTrackingUrl))
	        {
                Debugger.Log("Registering events to SQS to: " + sqsTrackingUrl, Debugger.LogLevelType.Log);
		        RegisterAnalyticsSender(new SQSAnalyticsSender(sqsTrackingUrl));

	        }
            // Subscribed for later server switches, then called once now to set the initial token.
            CkmClient.OnServerChange += OnServerChange;
            OnServerChange();
        }

        PirateKingsClientConfiguration clientConfiguration = PirateKingsClientMasterConfiguration.Instance.CurrentConfiguration;
        // A fresh dictionary is built at every login. The Add calls below throw ArgumentException
        // if a key already exists, so reusing the old dictionary would fail on the second login.
        SuperProperties = new Dictionary<string, object>();
        DistinctID = loginResponse.Key; // CKID;
        PublicIP = loginResponse.IP;
        SuperProperties.Add(PlayerData.TestID.ToString(), loginResponse.TestID);
        SuperProperties.Add(PlayerData.Profile.ToString(), loginResponse.ProfileID);
        SuperProperties.Add(PlayerData.Version.ToString(), clientConfiguration.BuildGameVersion);
        SuperProperties.Add(PlayerData.Version_Code.ToString(), clientConfiguration.BuildBundleVersionCode);
        SuperProperties.Add(PlayerData.ApplicationPlatform.ToString(), Application.platform.ToString());
        SuperProperties.Add(PlayerData.SystemLanguage.ToString(), Application.systemLanguage.ToString());
        SuperProperties.Add(PlayerData.OperatingSystem.ToString(), SystemInfo.operatingSystem);
        SuperProperties.Add(PlayerData.ConnectedToFb.ToString(), JellyServiceLocator.PirateKingsFacebook.IsLoggedIn);
        SuperProperties.Add(PlayerData.UserIslandLevel.ToString(), loginResponse.Island.Level);
        SuperProperties.Add(PlayerData.CashBalance.ToString(), CkmClient.LatestPlayerImage.Cash);
        SuperProperties.Add(PlayerData.SessionNumber.ToString(), loginResponse.SessionNumber);
        SuperProperties.Add(PlayerData.StarBalance.ToString(), CkmClient.LatestPlayerImage.RankPoints);
        SuperProperties.Add(PlayerData.ItemBalance.ToString(), loginResponse.Island.GetItemBalance());
        SuperProperties.Add(PlayerData.JellyId.ToString(), loginResponse.JellyId);
        // UserProfile is added only when names exist. The sale package keys below also depend on
        // the sale type, so the set of super-property keys can differ from one login to the next.
        if (!string.IsNullOrEmpty(loginResponse.UserProfileNames))
        {
            SuperProperties.Add(PlayerData.UserProfile.ToString(), loginResponse.UserProfileNames);
        }
       
        SuperProperties.Add(PlayerData.SaleLive.ToString(), loginResponse.PremiumStoreSaleType != PremiumStoreSaleType.None);
        // CashSpins adds both package ids, while Cash or Spins adds only its own. Example: a Spins
        // sale adds SaleSpinPackage and leaves SaleCashPackage absent.
        if (loginResponse.PremiumStoreSaleType == PremiumStoreSaleType.Cash ||
            loginResponse.PremiumStoreSaleType == PremiumStoreSaleType.CashSpins)
        {
            SuperProperties.Add(PlayerData.SaleCashPackage.ToString(), loginResponse.CashStorePremiumPackage.ID);
        }

        if (loginResponse.PremiumStoreSaleType == PremiumStoreSaleType.Spins ||
            loginResponse.PremiumStoreSaleType == PremiumStoreSaleType.CashSpins)
        {
            SuperProperties.Add(PlayerData.SaleSpinPackage.ToString(), loginResponse.SpinStorePremiumPackage.ID);
        }

        SuperProperties.Add(PlayerData.SaleButtonLive.ToString(), loginResponse.PromotionalIconData != null);
        // SaleButtonWithTimer exists only when promotional icon data exists; SaleButtonLive above
        // records whether it does.
        if (loginResponse.PromotionalIconData != null)
        {
            SuperProperties.Add(PlayerData.SaleButtonWithTimer.ToString(), loginResponse.PromotionalIconData.TimerEnabled);    
        }

        // The analytics island starts at the login island level. OnPreEvent reports it as
        // UserIslandLevel, and other code may change it to report a different island.
        CurrentUserIsland = loginResponse.Island.Level;

        bool isConnectedToFb = GameMidLoad.DidConnectToFacebook;

        // Four profile requests go out in this order: regular Set values, set-once Facebook data,
        // a union of platform and version values, and set-once login key plus whether the player
        // started out connected to Facebook.
        IAnalyticsSyncRequest playerSessionSetData = CreatePlayerSessionSetDataRequest(loginResponse);
        SyncAnalyticsData(playerSessionSetData);

        IAnalyticsSyncRequest playerSessionSetOnceData = CreatePlayerSessionSetOnceDataRequest();
        SyncAnalyticsData(playerSessionSetOnceData);

        IAnalyticsSyncRequest unionPlayerData = CreateApplicationUnionDataRequest();
        SyncAnalyticsData(unionPlayerData);

        IAnalyticsSyncRequest additionalDataSetOnce = CreateAdditionalDataSetOnceRequest(loginResponse, isConnectedToFb);
        SyncAnalyticsData(additionalDataSetOnce);        

        // Added after the sync requests. The same device model is also sent in the union request
        // under the same key.
        SuperProperties.Add(PlayerData.AndroidDevice.ToString(), SystemInfo.deviceModel);

        // Tracking data is sent here only on the first Init, and only if
        // InitializeUserTrackingProperties already ran. If that method runs later, it sends the
        // request itself, so the request goes out once in either order.
        if (_didSetUserTrackingProperties && !_isInitialized)
        {
            IAnalyticsSyncRequest trackingRequest = CreatePlayerTrackingDataSetRequest(_isOrganic, _referralData);
            SyncAnalyticsData(trackingRequest);
        }

        _isInitialized = true;

        // Each successful Init reopens attribution, so SetAttributionData can add its keys to the
        // freshly built dictionary.
        CanSetAttributionData = true;
    }
    #endregion

    #region Session Set Data Request Functions
    /// <summary>
    /// Builds the Set request of current profile values from the login response and the game
    /// services. Add returns the same request, which lets the first ten fields be chained in one
    /// expression.
    /// </summary>
    private static IAnalyticsSyncRequest CreatePlayerSessionSetDataRequest(LoginResponse loginResponse)
    {
        PirateKingsFacebook pirateFacebook = JellyServiceLocator.PirateKingsFacebook;

        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateSet().Add(PlayerData.name.ToString(), loginResponse.PlayerMetaData.Name)
                            .Add(PlayerData.LatestTest.ToString(), loginResponse.TestID)
                            .Add(PlayerData.LatestProfile.ToString(), loginResponse.ProfileID)
                            .Add(PlayerData.IslandID.ToString(), loginResponse.Island.Level)
                            .Add(PlayerData.LatestVersion.ToString(), PirateKingsClientMasterConfiguration.Instance.CurrentConfiguration.BuildGameVersion)
                            .Add(PlayerData.ConnectedToFb.ToString(), pirateFacebook.IsLoggedIn)
                            .Add(PlayerData.PublicID.ToString(), loginResponse.PlayerMetaData.PublicId)
                            .Add(PlayerData.AppLanguage.ToString(), JellyServiceLocator.LanguageManager.CurrentLanguageName)
                            .Add(PlayerData.TotalStars.ToString(), loginResponse.PlayerMetaData.RankPoints)
                            .Add(PlayerData.JellyId.ToString(), loginResponse.JellyId);
        // IsViral is written only when true, so a false login value never overwrites an earlier
        // true on the profile.
        if (loginResponse.IsViral)
        {
            syncRequest.Add(PlayerData.IsViral.ToString(), loginResponse.IsViral);
        }

        syncRequest.Add(PlayerData.PirateCredits.ToString(), JellyServiceLocator.PirateAvatarController.PirateCreditsAmount);

        syncRequest.Add(PlayerData.AvatarName.ToString(), JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id);
        // If the inventory are already loaded, then this should have a value. Otherwise
        // we'll wait until the response comes with that value.
        if (JellyServiceLocator.PirateAvatarsInventory.IsInventoryLoaded)
        {
            syncRequest.Add(PlayerData.AvatarBalance.ToString(), JellyServiceLocator.PirateAvatarsInventory.OwnedAvatarCount);
        }
        return syncRequest;
    }

    /// <summary>
    /// Sets friend counts on the profile. The Facebook playing and invitable counts are included
    /// only when the saved state says connected and the Facebook service is logged in. The in-game
    /// friend count is included in every case.
    /// </summary>
    public static void LogFriendsData()
    {
        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateSet();
        PirateKingsFacebook pirateFacebook = JellyServiceLocator.PirateKingsFacebook;
        if (SaveManager.IsConnectedToFacebook && pirateFacebook.IsLoggedIn)
        {
            syncRequest.Add(PlayerData.T_Friends_FB_Playing.ToString(), pirateFacebook.PlayingFriendsAmount);
            syncRequest.Add(PlayerData.T_Friends_FB_Inviteable.ToString(), pirateFacebook.InvitableFriendsAmount);
        }
        syncRequest.Add(PlayerData.T_Friends_InGame.ToString(), JellyServiceLocator.FriendsManager.Friends.Count);
        SyncAnalyticsData(syncRequest);
    }
    #endregion

    #region Session Set Once Data Request Functions
    /// <summary>
    /// Builds a set-once request from Facebook profile fields and leaves out empty values. A player
    /// without Facebook data therefore produces a request with no entries.
    /// </summary>
    private static IAnalyticsSyncRequest CreatePlayerSessionSetOnceDataRequest()
    {
        PirateKingsFacebook pirateFacebook = JellyServiceLocator.PirateKingsFacebook;
        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateSetOnce();
        // Facebook player data
        if (!string.IsNullOrEmpty(pirateFacebook.Gender))
        {
            syncRequest.Add(PlayerData.FB_Gender.ToString(), pirateFacebook.Gender);
        }
        if (!string.IsNullOrEmpty(pirateFacebook.ThirdPartyId))
        {
            syncRequest.Add(PlayerData.FB_ThirdPartyId.ToString(), pirateFacebook.ThirdPartyId);
        }
        if (!string.IsNullOrEmpty(pirateFacebook.MinAge))
        {
            syncRequest.Add(PlayerData.FB_MinAge.ToString(), pirateFacebook.MinAge);
        }
        if (!string.IsNullOrEmpty(pirateFacebook.MaxAge))
        {
            syncRequest.Add(PlayerData.FB_MaxAge.ToString(), pirateFacebook.MaxAge);
        }
        // The friends permission is written only when it is granted, so only the value true is
        // ever sent under this key.
        if (pirateFacebook.IsFriendsPermissionGranted)
        {
            syncRequest.Add(PlayerData.FB_FriendPermissions.ToString(), pirateFacebook.IsFriendsPermissionGranted);
        }
        return syncRequest;
    }

    /// <summary>
    /// Union request of platform, system language, operating system, device model and game version.
    /// PlayedVersions uses this union action rather than Set, so each new version is merged in
    /// instead of replacing the previous one.
    /// </summary>
    private static IAnalyticsSyncRequest CreateApplicationUnionDataRequest()
    {
        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateUnion().Add(PlayerData.ApplicationPlatform.ToString(), Application.platform.ToString())
        .Add(PlayerData.SystemLanguage.ToString(), Application.systemLanguage.ToString())
        .Add(PlayerData.OperatingSystem.ToString(), SystemInfo.operatingSystem)
        .Add(PlayerData.PlayedVersions.ToString(), PirateKingsClientMasterConfiguration.Instance.CurrentConfiguration.BuildGameVersion);

        syncRequest.Add(PlayerData.AndroidDevice.ToString(), SystemInfo.deviceModel);

        return syncRequest;
    }

    /// <summary>
    /// Writes the login key as CKID and records whether the player was already connected to
    /// Facebook when play began, both as set-once values.
    /// </summary>
    private static IAnalyticsSyncRequest CreateAdditionalDataSetOnceRequest(LoginResponse loginResponse, bool beganPlayingAsFacebookUser)
    {
        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateSetOnce()
                      .Add(PlayerData.CKID.ToString(), loginResponse.Key)
                      .Add(PlayerData.PreloadConnectedToFb.ToString(), beganPlayingAsFacebookUser);

        return syncRequest;
    }

    /// <summary>
    /// Set-once request that starts with IsOrganic. For non-organic players, every referral entry
    /// except af_status is added under its own key. The dictionary is only enumerated when
    /// isOrganic is false, and InitializeUserTrackingProperties can only produce false from a
    /// non-null dictionary.
    /// </summary>
    private static IAnalyticsSyncRequest CreatePlayerTrackingDataSetRequest(bool isOrganic, IDictionary<string,string> referralDataKeys)
    {
        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateSetOnce().Add(PlayerData.IsOrganic.ToString(), isOrganic);
        
        if (isOrganic == false)
        {
            foreach (string key in referralDataKeys.Keys)
            {
                if (key.Equals(REFERRAL_ORGANIC_KEY))
                {
                    continue;
                }

                syncRequest.Add(key, referralDataKeys[key]);
            }
        }

        return syncRequest;
    }

    /// <summary>
    /// Uses Set rather than set-once, so later attribution can replace earlier IsOrganic and
    /// AppsFlyer values. The AppsFlyer id is skipped when empty. Each attribution entry is added
    /// under its own name, so attributionData must not be null.
    /// </summary>
    private static IAnalyticsSyncRequest CreatePlayerAppsFlyerDataSetRequest(bool jellyIsOrganic, DynamicParameter[] attributionData, string appsFlyerId)
    {
        string isOrganic = PlayerData.IsOrganic.ToString();
        string appsFlyerIdKey = PlayerData.ads_AppsFlyerId.ToString();

        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateSet();
        syncRequest.Add(isOrganic, jellyIsOrganic);
        if (!string.IsNullOrEmpty(appsFlyerId))
        {
            syncRequest.Add(appsFlyerIdKey, appsFlyerId);
        }
        
        foreach (DynamicParameter attribution in attributionData)
        {
            syncRequest.Add(attribution.Name, attribution.Value);
        }     
        
        return syncRequest;
    }
    
    /// <summary>
    /// Passes the request to every registered sender. With no sender registered, the request is
    /// dropped without error.
    /// </summary>
    private static void SyncAnalyticsData(IAnalyticsSyncRequest request)
    {
        if (OnDataSyncRequest != null)
        {
            OnDataSyncRequest(request);
        }
    }

    /// <summary>
    /// Stores attribution in the super properties, so every later event carries it, and then sends
    /// the same values as a profile Set.
    /// </summary>
    public static void SetAttributionData(string appsFlyerId, DynamicParameter[] attributionData, bool jellyIsOrganic)
    {
        if (!_isInitialized)
        {
            Debugger.Log("[AnalyticsManager] Analytics manager has yet to initialize, cannot sent attribution data", Debugger.LogLevelType.Error);
            return;
        }

        if (!CanSetAttributionData)
        {
            Debugger.Log("[AnalyticsManager] Analytics manager does not yet allow to set attribution data", Debugger.LogLevelType.Error);
            return;
        }

        // A null array is ignored and leaves CanSetAttributionData true, so a later call with data
        // can still go through.
        if (attributionData == null)
        {
            return;
        }
        string isOrganicKey = AnalyticsManager.PlayerData.IsOrganic.ToString();
        string appsFlyeryIdKey = AnalyticsManager.PlayerData.ads_AppsFlyerId.ToString();

        // Save for future server update
        SuperProperties.Add(isOrganicKey, jellyIsOrganic);
        if (!string.IsNullOrEmpty(appsFlyerId))
        {
            SuperProperties.Add(appsFlyeryIdKey, appsFlyerId);
        }

        // Save attribution data for future server update
        foreach (DynamicParameter attribution in attributionData)
        {
            // Add throws ArgumentException if a name is already a key. Attribution names must
            // therefore differ from each other, from IsOrganic and the AppsFlyer id key, and from
            // keys set by Init or by earlier events.
            SuperProperties.Add(attribution.Name, attribution.Value);
        }
        
        IAnalyticsSyncRequest syncSetRequest = CreatePlayerAppsFlyerDataSetRequest(jellyIsOrganic, attributionData, appsFlyerId);
        SyncAnalyticsData(syncSetRequest);
        // Closed again after a successful send; the next Init reopens it.
        CanSetAttributionData = false;
    }
    #endregion
  
    #region OnPreEvent
    /// <summary>
    /// Runs before every sender for each event and rewrites the time-varying super properties in
    /// place. It uses the indexer, so repeated events overwrite keys instead of throwing. The
    /// event's own parameters are not touched.
    /// </summary>
    private static void OnPreEvent(string eventId, bool isTimed, Dictionary<string, object> parameters = null)
    {
        bool isWoodenFeatureOn = LoginResponseContainer.LoginResponse.Variables.is_wooden_chest_enabled_v277;
        bool isVideoOfferOpportunity;

        if (isWoodenFeatureOn)
        {
            // With the wooden chest feature on, a video offer counts only when the spin balance is
            // at or below the configured minimum. Example: a minimum of 5 with 3 spins passes.
            // With no valid minimum the value is -1, so any balance of zero or more fails.
            bool isPlayerSpinsPassedMin = CkmClient.LatestPlayerImage.Spins <= GetOfferMinSpinsAmount();
            isVideoOfferOpportunity = IncentiveManager.IsVideosAvailable && !IncentiveManager.ReachedMainscreenRVMaxCap && isPlayerSpinsPassedMin;
        }
        else
        {
            // With the feature off, the opportunity follows the floating spin bottle being on
            // screen while its rewarded-video cap has not been reached.
            isVideoOfferOpportunity = JellySingletonHolder<FloatingSpinBottle, FloatingSpinBottle>.Instance.IsBottleShowing && !IncentiveManager.ReachedSpinBottleRVMaxCap;
        }

        // Video Offer Opportunity.
        SuperProperties[AnalyticsParams.VideoOfferOpportunity.ToString()] = isVideoOfferOpportunity;

        // Event number in session. each event with now + after will count.
        SuperProperties[AnalyticsParams.EventNumber.ToString()] = _sessionSequence++;

        // Balances come from the latest player image. When it is null, the values written by the
        // previous event or by Init stay in place.
        if (CkmClient.LatestPlayerImage != null)
        {
            SuperProperties[PlayerData.UserIslandLevel.ToString()] = CurrentUserIsland;
            SuperProperties[PlayerData.ShieldBalance.ToString()] = CkmClient.LatestPlayerImage.Shields;
            SuperProperties[PlayerData.CashBalance.ToString()] = CkmClient.LatestPlayerImage.Cash;
            SuperProperties[PlayerData.StarBalance.ToString()] = CkmClient.LatestPlayerImage.RankPoints;
            SuperProperties[PlayerData.SpinsBalance.ToString()] = CkmClient.LatestPlayerImage.Spins;
            // Maximum island level minus the analytics island. Example: a maximum of 50 at island
            // 12 gives 38.
            SuperProperties[PlayerData.RemainingIslands.ToString()] = Island.MaxIslandLevel - CurrentUserIsland;
            int numberOfItems = JellySingletonHolder<IslandShop, IslandShop>.Instance.GetItemBalance();
            // A result of -1 means no item count is available, so the previous ItemBalance stays.
            if (numberOfItems != -1)
            {
                SuperProperties[PlayerData.ItemBalance.ToString()] = numberOfItems;
            }
        }

        // Pirate and bucket balances are refreshed only while the cash collector exists, is
        // enabled and is unlocked.
        if (JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance != null && JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.IsEnabled && !JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.IsLocked)
        {
            SuperProperties[PlayerData.PirateBalance.ToString()] = CompletedIslandsDataManager.GetTotalPirateAmount();
            SuperProperties[PlayerData.BucketBalance.ToString()] = CompletedIslandsDataManager.GetCurrentBucketCashAmount();
        }

        if (LoginResponseContainer.LoginResponse.PromotionalIconData != null && LoginResponseContainer.LoginResponse.PromotionalIconData.TimerEnabled)
        {
            // Remaining sale time is the stored sale seconds minus seconds since startup, floored.
            // Example: 3600 minus 120.7 gives 3479.
            SuperProperties[PlayerData.SaleTimerLeft.ToString()] = Mathf.FloorToInt(LoginResponseContainer.LoginResponse.RemainingSaleSecondsV34 - Time.realtimeSinceStartup);
        }
        else
        {
            // Set to null rather than removed, so the key stays present but carries no value.
            SuperProperties[PlayerData.SaleTimerLeft.ToString()] = null;
        }

        // Power-up and gifting properties are refreshed last, after the balances.
        PowerUpsSuperProperties();

        GiftingSuperProperties();
    }


    /// <summary>
    /// Reads the power-up feature flag from the login variables and, when it is on, caches the four
    /// power-up objects that OnPreEvent reads at each event. The three timed ones are cast to
    /// TimedPowerup, which throws InvalidCastException if the manager returns another non-null
    /// type.
    /// </summary>
    public static void GetPowerUPs()
    {
        _powerUpfeatureflag = LoginResponseContainer.LoginResponse.Variables.powerups_enabled;
        if(!_powerUpfeatureflag)
            return;

        IPowerupManager powerupManager = JellyServiceLocator.PowerupManager;
        _cashMultiplier = (TimedPowerup)powerupManager.GetPowerUp(PowerupType.CashMultiplier);
        _spinRegeneration = (TimedPowerup)powerupManager.GetPowerUp(PowerupType.SpinRegeneration);
        _spinCap = (TimedPowerup)powerupManager.GetPowerUp(PowerupType.SpinCap);
        _minersSpeed = powerupManager.GetPowerUp(PowerupType.MinersSpeed);
    }

    /// <summary>
    /// Writes remaining seconds for each timed power-up and an active flag for miners speed. Any
    /// power-up the manager did not return is skipped, so its key keeps whatever value it had
    /// before.
    /// </summary>
    private static void PowerUpsSuperProperties()
    {
        if (!_powerUpfeatureflag)
            return;

        if (_cashMultiplier != null)
        {
            SuperProperties[PlayerData.CashWheelPU.ToString()] = _cashMultiplier.RemainingSeconds;
        }

        if (_spinRegeneration != null)
        {
            SuperProperties[PlayerData.FasterSpinRegPU.ToString()] = _spinRegeneration.RemainingSeconds;
        }

        if (_spinCap != null)
        {
            SuperProperties[PlayerData.SpinBarPU.ToString()] = _spinCap.RemainingSeconds;
        }

        if(_minersSpeed != null)
        {
            SuperProperties[PlayerData.MinersPU.ToString()] = _minersSpeed.IsActive;
        }
    }

    public static void EnterGameCenter()
    {
        LogComplexEvent(ComplexEventType.Enter_Game_Center, false, null);
    }

    #endregion
    #region Game Properties Functions
    /// <summary>
    /// Parses OFFERS_MIN_SPINS_AMOUNT from the login response. Missing, non-numeric and negative
    /// values all come back as -1. Example: "7" gives 7, while "abc" or "-3" gives -1.
    /// </summary>
    private static int GetOfferMinSpinsAmount()
    {
        string minSpinsAmount = LoginResponseContainer.LoginResponse.GetDynamicParameterByName(DynamicParameterStrings.OFFERS_MIN_SPINS_AMOUNT, "-1");
        int minSpinsAmountAsInt;
        if (!int.TryParse(minSpinsAmount, out minSpinsAmountAsInt) || minSpinsAmountAsInt < 0)
        {
            minSpinsAmountAsInt = -1;
        }

        return minSpinsAmountAsInt;
    }
    #endregion

    #region Cash Calculations and update player properties functions
    /// <summary>
    /// Called on daily bonus enter to start a visit's totals from zero.
    /// </summary>
    public static void ResetDailyEarnings()
    {
        _cashEarnedFromSlotinScene = 0;
        _dailyChestEarnings = 0;
    }

    /// <summary>
    /// Replaces rather than adds, so only the last chest amount set during a visit is reported at
    /// exit.
    /// </summary>
    public static void SetChestEarningAmount(int amount)
    {
        _dailyChestEarnings = amount;
    }

    /// <summary>
    /// Ignores zero and negative amounts. Example: AddEarnings(500, true) adds 500 to the session
    /// slot, scene slot and total counters, while AddEarnings(200) adds only to the total.
    /// </summary>
    public static void AddEarnings(int amount, bool fromSlotMachine = false)
    {
        if (amount <= 0)
        {
            return;
        }

        if (fromSlotMachine)
        {
            _cashEarnedFromSlotinSession += amount;
            _cashEarnedFromSlotinScene += amount;
        }

        _cashEarned += amount;
    }

    /// <summary>
    /// Use ONLY for NotificationsAttackStealDisabled or NotificationsGeneralDisabled.
    /// </summary>
    /// <param name="notificationType">NotificationsAttackStealDisabled or NotificationsGeneralDisabled</param>
    /// <param name="status">true if on, false if off</param>
    public static void UpdateNotificationPrefs(PlayerData notificationType, bool status)
    {
        if (notificationType != PlayerData.NotificationsAttackStealDisabled && notificationType != PlayerData.NotificationsGeneralDisabled)
        {
            return;
        }

        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateSet(notificationType.ToString(), status);
        SyncAnalyticsData(syncRequest);
    }

    public static void UpdateAutoSpinPrefs(bool isDisabled)
    {
        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateSet(PlayerData.AutoSpinDisabled.ToString(), isDisabled);
        SyncAnalyticsData(syncRequest);
    }

    /// <summary>
    /// Union request, so the given avatar names are merged into AvatarCollected rather than
    /// replacing the stored list.
    /// </summary>
    public static void UpdateAvatarsCollected(List<string> newAvatarsCollected)
    {
        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateUnion().Add(PlayerData.AvatarCollected.ToString(), newAvatarsCollected);
        SyncAnalyticsData(syncRequest);
    }

    /// <summary>
    /// Sets AvatarBalance to the owned count. The login request leaves this field out when the
    /// inventory is not yet loaded, and this method can fill it in later.
    /// </summary>
    public static void UpdateUniqueAvatars()
    {
        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateSet(PlayerData.AvatarBalance.ToString(), JellyServiceLocator.PirateAvatarsInventory.OwnedAvatarCount);
        SyncAnalyticsData(syncRequest);
    }

    #endregion
    #region General Transaction
    private static void LogTransaction(DateTime time, float price)
    {
        if (OnPlayerDataChange != null)
        {
            OnPlayerTransaction.Invoke(time, price);
        }
    }

    /// <summary>
    /// Converts the enum to its name and sends the event with no parameters; nothing happens when
    /// no handler is attached.
    /// </summary>
    public static void LogSimpleEvent(SimpleEventType eventType, bool isTimed = false)
    {
        string eventName = GetEventName(eventType);
        if (OnEvent != null)
        {
            OnEvent.Invoke(eventName, isTimed);
        }
    }

    /// <summary>
    /// Overload for callers that already hold an event id string.
    /// </summary>
    public static void LogSimpleEvent(string eventId, bool isTimed)
    {
        if (OnEvent != null)
        {
            OnEvent.Invoke(eventId, isTimed);
        }
    }

    /// <summary>
    /// Stops a timed simple event. It must use the same name that LogSimpleEvent sent when the
    /// timing started.
    /// </summary>
    public static void EndSimpleTimedEvent(SimpleEventType eventType)
    {
        string eventName = GetEventName(eventType);
        if (OnStopTimedEvent != null)
        {
            OnStopTimedEvent.Invoke(eventName);
        }
    }

    /// <summary>
    /// String overload, used where the event id is built at run time, as in LogSpin, or converted
    /// by the caller, as in LogAvatarChange.
    /// </summary>
    private static void LogComplexEvent(string eventId, bool isTimed, Dictionary<string, object> parameters)
    {
        if (OnEvent != null)
        {
            OnEvent.Invoke(eventId, isTimed, parameters);
        }
    }

    private static void LogComplexEvent(ComplexEventType eventType, bool isTimed, Dictionary<string, object> parameters)
    {
        string eventName = GetEventName(eventType);
        if (OnEvent != null)
        {
            OnEvent.Invoke(eventName, isTimed, parameters);
        }
    }

    /// <summary>
    /// Stops a timed complex event, optionally with extra parameters; the parameters default to
    /// null.
    /// </summary>
    private static void EndComplexTimedEvent(ComplexEventType eventType, Dictionary<string, object> parameters = null)
    {
        string eventName = GetEventName(eventType);
        if (OnStopTimedEvent != null)
        {
            OnStopTimedEvent.Invoke(eventName, parameters);
        }
    }
    #endregion

    #region Session Functions
    /// <summary>
    /// Starts a session: it resets remote and local counters, takes snapshots of the starting
    /// balances for SendEndSession, and sends General_New_Session followed by a TotalSessions
    /// increment of 1.
    /// </summary>
    public static void LogSession()
    {
        // CkmClient is looked up from the service locator. Without it, nothing is reset or sent.
        if (CkmClient == null)
        {
            return;
        }

        ResetRemoteAnalyticCounters();
        _totalSpinsInSession = 0;
        _shieldAmountStart = CkmClient.LatestPlayerImage.Shields;
        _cashEarnedFromSlotinSession = 0;
        _cashEarned = 0;
        _sessionStartDate = DateTime.Now;
        _spinsAtSessionsStart = CkmClient.LatestPlayerImage.Spins;
        _cashRateStart = CompletedIslandsDataManager.GetTotalCashRate();
        // Both claim totals are zeroed in one chained assignment.
        _totalClaimAmount = _totalClaims = 0;

        IsAutoSpinContinuousPress = false;

        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.SpinsAmount)] = CkmClient.LatestPlayerImage.Spins;
        parameters[GetParamName(AnalyticsParams.StoreEligible)] = IsStoreEligible();
        parameters[GetParamName(AnalyticsParams.PirateAmountStart)] = CountPirates();
        parameters[GetParamName(AnalyticsParams.PreLoginLoadingDuration)] = LoginTimeAnalyticsStampper.TotalPreloginLoadingSecs;
        // The menu duration is sent only when it differs from zero, using Unity's float tolerance
        // for the comparison.
        if (!Mathf.Approximately(LoginTimeAnalyticsStampper.TotalPreloginButtonsShowSecs, 0f))
        {
            parameters[GetParamName(AnalyticsParams.PreLoginMenuDuration)] = LoginTimeAnalyticsStampper.TotalPreloginButtonsShowSecs;
        }
        parameters[GetParamName(AnalyticsParams.AdvertiserID)] = JellyUniqueIdentifierUtil.GetAdvertiserId();
        parameters[GetParamName(AnalyticsParams.AvatarName)] = JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id;

        PreloginManager preloginManager = JellyServiceLocator.PreloginManager;

        string sentPushNotificationId = preloginManager.PushNotificationDeepLinkHandler.DeepLinkNotificationData.Id;
        // The push notification id is included only when the session was opened through a
        // notification that has a non-empty id.
        if (!sentPushNotificationId.IsNullOrEmpty())
        {
            parameters[GetParamName(AnalyticsParams.PushNotificationId)] = sentPushNotificationId;
        }

        // checking wether or not the user has been logged in with a facebook account, if so send facebook specific events and properties.
        PirateKingsFacebook pirateFacebook = JellyServiceLocator.PirateKingsFacebook;
        if (pirateFacebook.IsLoggedIn)
        {
            SetNewSessionFaceBookProperties(parameters);
        }

        // Video caps are added for every session; Facebook age and permission data are added only
        // for logged-in players.
        SetNewSessionRewardVideoCaps(parameters);
        LogComplexEvent(ComplexEventType.General_New_Session, false, parameters);

        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateAdd(PlayerData.TotalSessions.ToString(), 1);
        SyncAnalyticsData(syncRequest);

        // Runs after the session event, so an automatic News_Open follows General_New_Session.
        CheckIfNewsOpenedOnLogin();
    }

    /// <summary>
    /// Logs an automatic News_Open when unread news exists at login, as if the player had opened
    /// it.
    /// </summary>
    private static void CheckIfNewsOpenedOnLogin()
    {
        bool unreadExist = JellySingletonHolder<NewsManager, NewsManager>.Instance.UnreadNewsCount > 0;
        if (unreadExist)
        {
            LogNewsOpendOnStart();
        }
    }

    private static void LogNewsOpendOnStart()
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.Trigger)] = "Automatic";
        parameters[GetParamName(AnalyticsParams.SrcScene)] = JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState.ToString();
        LogComplexEvent(ComplexEventType.News_Open, false, parameters);
    }

    private static void SetNewSessionRewardVideoCaps(Dictionary<string, object> parameters)
    {
        parameters[GetParamName(AnalyticsParams.MainVideoCap)] = LoginResponseContainer.LoginResponse.Variables.rewarded_videos_limit;
        parameters[GetParamName(AnalyticsParams.MainMenuCap)] = LoginResponseContainer.LoginResponse.RemainingWoodenChestBonuses;
        parameters[GetParamName(AnalyticsParams.OutOfSpinsCap)] = LoginResponseContainer.LoginResponse.RemainingOutOfSpinsWoodenChestBonuses;
        parameters[GetParamName(AnalyticsParams.DailyBonusCap)] = LoginResponseContainer.LoginResponse.RemainingSlotWoodenChestBonuses;
    }

    /// <summary>
    /// Adds the Facebook minimum and maximum ages and, only when the permission is granted, the
    /// friends-permission flag.
    /// </summary>
    private static void SetNewSessionFaceBookProperties(Dictionary<string, object> parameters)
    {
        PirateKingsFacebook pirateFacebook = JellyServiceLocator.PirateKingsFacebook;
        parameters[GetParamName(AnalyticsParams.FB_MinAge)] = pirateFacebook.MinAge;
        parameters[GetParamName(AnalyticsParams.FB_MaxAge)] = pirateFacebook.MaxAge;

        if (pirateFacebook.IsFriendsPermissionGranted)
        {
            parameters[GetParamName(AnalyticsParams.FB_FriendPermissions)] = true;
        }
    }

    /// <summary>
    /// The store counts as eligible when the shop manager is initialised and holds at least one
    /// product.
    /// </summary>
    private static bool IsStoreEligible()
    {

        return JellySingletonHolder<ShopManager, ShopManager>.Instance.IsInit && JellySingletonHolder<ShopManager, ShopManager>.Instance.ShopProductsDic.Count > 0;
    }

    private static void ResetRemoteAnalyticCounters()
    {
        IncentiveManager.ResetVideoAnalytics();
    }

    /// <summary>
    /// Sums the upgrade levels of completed islands 1 up to the current level minus 1. Example:
    /// island level 4 adds islands 1, 2 and 3, while level 1 gives 0.
    /// </summary>
    private static int CountPirates()
    {
        int pirateAmount = 0;
        for (int i = 1; i < LoginResponseContainer.LoginResponse.Island.Level; i++)
        {
            pirateAmount += CompletedIslandsDataManager.GetCompletedIslandUpgradeLevel(i);
        }

        return pirateAmount;
    }

    /// <summary>
    /// Session length is whole seconds since LogSession set _sessionStartDate, truncated by the int
    /// cast. Example: 95.8 seconds becomes 95.
    /// </summary>
    public static void LogEndSession()
    {
        SendEndSession((int)((DateTime.Now - _sessionStartDate).TotalSeconds), _totalSpinsInSession);

        // The spin count is reset after sending, so a second end event reports only spins made
        // after the first.
        _totalSpinsInSession = 0;
    }

    /// <summary>
    /// Collects totals from the session counters and the current service state. Video opportunity
    /// uses the same wooden-chest switch as OnPreEvent, but reads whether an offer was available at
    /// any time during the session.
    /// </summary>
    private static void SendEndSession(int totalSeconds, int totalSpinsInSession)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.CoinsBalance)] = JellySingletonHolder<SlotMachine, SlotMachine>.Instance.CoinCount;
        parameters[GetParamName(AnalyticsParams.VideoOfferRequested)] = IncentiveManager.VideosRequested;
        parameters[GetParamName(AnalyticsParams.VideoOfferAvailable)] = IncentiveManager.VideosAvailable;
        parameters[GetParamName(AnalyticsParams.VideoOfferComplete)] = IncentiveManager.VideosCompleted;
        parameters[GetParamName(AnalyticsParams.SessionLength)] = totalSeconds;
        parameters[GetParamName(AnalyticsParams.TotalSpinsInSession)] = totalSpinsInSession;
        parameters[GetParamName(AnalyticsParams.TotalCashEarned)] = _cashEarned;
        parameters[GetParamName(AnalyticsParams.CashEarnedFromSlotMachine)] = _cashEarnedFromSlotinSession;
        parameters[GetParamName(AnalyticsParams.SpinAmountStart)] = _spinsAtSessionsStart;
        parameters[GetParamName(AnalyticsParams.ShieldAmountStart)] = _shieldAmountStart;
        parameters[GetParamName(AnalyticsParams.CashRateStart)] = _cashRateStart;

        parameters[GetParamName(AnalyticsParams.TotalClaimsInSession)] = _totalClaims;
        parameters[GetParamName(AnalyticsParams.TotalCashClaimed)] = _totalClaimAmount;

        parameters[GetParamName(AnalyticsParams.ContinuousPress)] = IsAutoSpinContinuousPress;

        var isWoodenFeatureOn = LoginResponseContainer.LoginResponse.Variables.is_wooden_chest_enabled_v277;
        if (isWoodenFeatureOn)
        {
            parameters[GetParamName(AnalyticsParams.VideoOfferOpportunityInSession)] = IncentiveManager.WasVideoAvilableInSession;
        }
        else
        {
            parameters[GetParamName(AnalyticsParams.VideoOfferOpportunityInSession)] = JellySingletonHolder<FloatingSpinBottle, FloatingSpinBottle>.Instance.WasBottleShowing;
        }

        parameters[GetParamName(AnalyticsParams.ConnectedToGC)] = SaveManager.IsConnectedToGameCenter;

        parameters[GetParamName(AnalyticsParams.AvatarName)] = JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id;

        LogComplexEvent(ComplexEventType.General_End_Session, false, parameters);
    }

    public static bool AttemptLogStoredEndSession()
    {
        return false;
    }

    public static void LogCloseGame()
    {
    }
    #endregion

    #region Spin Functions
    /// <summary>
    /// Counts the spin for the session and sets TotalSpins to spinID, so spinID is treated as the
    /// player's running spin count.
    /// </summary>
    public static void LogSpin(int spinID, WheelSegmentEconomy resultEconomy)
    {
        _totalSpinsInSession++;

        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateSet(PlayerData.TotalSpins.ToString(), spinID);
        SyncAnalyticsData(syncRequest);

        // Extra events go out for spins up to 40 and for spins 100 and 1000. Example: spin 7 logs
        // General_Total_Spins_7, while spin 41 logs none.
        bool shoudSendSpecial = ((spinID <= 40) || spinID == 100 || spinID == 1000);

        if (shoudSendSpecial)
        {
            string eventName = string.Format("{0}_{1}", GetEventName(ComplexEventType.General_Total_Spins), spinID);
            var parameters = new Dictionary<string, object>();
            parameters[GetParamName(AnalyticsParams.SpinResult)] = resultEconomy.ToString();
            parameters[GetParamName(AnalyticsParams.PlayerHasName)] = !string.IsNullOrEmpty(LoginResponseContainer.LoginResponse.PlayerMetaData.Name);
            LogComplexEvent(eventName, false, parameters);
        }
    }
    #endregion

    #region Buy Repair Item

    /// <summary>
    /// Reports an island item purchase or repair, with IsItemFix telling the two apart. The
    /// tutorial flag picks Tutorial_Shop_Item_Bought over Shop_Item_Bought. The price and the
    /// levels of all items are sent as given.
    /// </summary>
    public static void LogBuyRepairItem(int islandLevel, IslandItemType islandItemType, int islandItemLevel, string islandItemId, bool isRepair, bool inTutorial, bool isFirstTime, int amountPaid, string itemsLevel)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.IslandItemType)] = islandItemType.ToString();
        parameters[GetParamName(AnalyticsParams.IslandItemLevel)] = islandItemLevel;
        parameters[GetParamName(AnalyticsParams.IslandItemId)] = islandItemId;
        parameters[GetParamName(AnalyticsParams.IsItemFix)] = isRepair;
        parameters[GetParamName(AnalyticsParams.IslandItemPrice)] = amountPaid;
        parameters[GetParamName(AnalyticsParams.IslandAllItemsLevel)] = itemsLevel;

        var type = inTutorial ? ComplexEventType.Tutorial_Shop_Item_Bought : ComplexEventType.Shop_Item_Bought;

        LogComplexEvent(type, false, parameters);
    }
    #endregion

    #region Enter Name
    /// <summary>
    /// DefaultNameChanged is the inverse of savedDefaultName. The chosen name is also set on the
    /// profile under name after the event is sent.
    /// </summary>
    public static void LogEnterName(string name, bool changedDefaultAvatar, bool skippedNameEnter, bool savedDefaultName)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.DefaultNameChanged)] = !savedDefaultName;
        parameters[GetParamName(AnalyticsParams.DefaultNameSkipped)] = skippedNameEnter;
        parameters[GetParamName(AnalyticsParams.AvatarName)] = JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id;

        LogComplexEvent(ComplexEventType.Tutorial_Enter_Name, false, parameters);

        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateSet(PlayerData.name.ToString(), name);
        SyncAnalyticsData(syncRequest);

       
    }
    #endregion

    #region Buy item in out of spins
    public static void LogBuyItemInOutOfSpinsPopup(string storeItemId)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.StoreItemId)] = storeItemId;

        LogComplexEvent(ComplexEventType.Out_Of_Spins_Popup_Buy_Item, false, parameters);
    }
    #endregion

    #region Log in App items and store
    /// <summary>
    /// Builds one in-app event for any stage of a purchase; the caller chooses the event type. Only
    /// InApp_Purchase_Approved increments the store's bought counter.
    /// </summary>
    public static void LogInAppEvent(ComplexEventType eventType, string inAppItemId, InAppType inAppType, float priceTier, int itemAmount, PirateKings.InAppPurchase.PurchaseTriggerType purchaseTrigger, string purchaseTriggerData = "", string data = "", float oldPriceTier = 0, int discountPrecent = 0, int freeAmount = 0, ExtraData trigger = ExtraData.Empty, string inAppItemTypeAmount = "")
    {
        if (eventType == ComplexEventType.InApp_Purchase_Approved)
        {
            _totalInAppItemsBought++;
        }

        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.InAppItemSrc)] = JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState.ToString();
        parameters[GetParamName(AnalyticsParams.InAppItemId)] = inAppItemId;
        // Special offer bundles send a type-amount string instead of a separate item type and
        // amount.
        if (inAppType == InAppType.SpecialOfferBundle)
        {
            parameters[GetParamName(AnalyticsParams.InAppItemTypeAmount)] = inAppItemTypeAmount;
        }
        else
        {
            parameters[GetParamName(AnalyticsParams.InAppItemType)] = inAppType.ToString();
            parameters[GetParamName(AnalyticsParams.InAppItemAmount)] = itemAmount;    
        }

        parameters[GetParamName(AnalyticsParams.InAppData)] = data;
        parameters[GetParamName(AnalyticsParams.InAppItemPrice)] = priceTier;
        parameters[GetParamName(AnalyticsParams.InAppTrigger)] = purchaseTrigger.ToString();
        parameters[GetParamName(AnalyticsParams.InAppTriggerData)] = purchaseTriggerData;
        parameters[GetParamName(AnalyticsParams.AvatarName)] = JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id;

        // Old price, discount and free amount are sent only when positive, so the zero defaults
        // leave them out.
        if (oldPriceTier > 0)
        {
            parameters[GetParamName(AnalyticsParams.InAppItemOldPrice)] = oldPriceTier;
        }
        if (discountPrecent > 0)
        {
            parameters[GetParamName(AnalyticsParams.InAppDiscountPrecent)] = discountPrecent;
        }
        if (freeAmount > 0)
        {
            parameters[GetParamName(AnalyticsParams.InAppFreeAmount)] = freeAmount;
        }

        // Power-up values recorded by LogInAppMultiplierAndDuration are attached while they are
        // positive.
        if (_inAppMultiplier > 0)
        {
            parameters[GetParamName(AnalyticsParams.InAppMultiplier)] = _inAppMultiplier;
        }
        if (_inAppPUDuration > 0)
        {
            parameters[GetParamName(AnalyticsParams.InAppPUDuration)] = _inAppPUDuration;
        }

        LogComplexEvent(eventType, false, parameters);
        // Cleared after logging, so the approved, canceled or failed event itself still carries
        // them.
        ResetInAppMultiplierAndDuration(eventType);
    }
	
	/// <summary>
	/// Stores the one number that describes the power-up: the multiplier for cash and miners, the
	/// cap for spin cap, and the spins to add for regeneration. An unknown type logs a message and
	/// leaves the previous multiplier in place.
	/// </summary>
	public static void LogInAppMultiplierAndDuration(PowerupBase powerup)
    {
        switch(powerup.Type)
        {
            case PowerupType.CashMultiplier:
            {
                _inAppMultiplier = ((PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups.CashMultiplierPowerup)powerup).Multiplier;
                break;
            }
            case PowerupType.SpinCap:
            {
                _inAppMultiplier = ((PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups.SpinCapPowerup)powerup).Cap;
                break;
            }
            case PowerupType.SpinRegeneration:
            {
                _inAppMultiplier = ((PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups.SpinRegenerationPowerup)powerup).SpinsToAdd;
                break;   
            }
            case PowerupType.MinersSpeed:
            {
                _inAppMultiplier = ((PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups.MinersSpeedPowerup)powerup).Multiplier;
                break;
            }
            default:
            {
                Debugger.Log("Not Valid PowerUp Type", Debugger.LogLevelType.Log);
                break;
            }
        }
        float duration;
		// Only timed power-ups have a duration; others store 0, which LogInAppEvent then leaves
		// out. The float seconds are truncated, so 1800.9 becomes 1800.
		if(powerup is TimedPowerup)
			duration = ((TimedPowerup)powerup).DurationInSeconds;
		else
			duration = 0;
		
		_inAppPUDuration = (int)duration;
    }

    /// <summary>
    /// A purchase outcome ends the power-up context. Other in-app events, such as the purchase
    /// popup opening, keep it.
    /// </summary>
    private static void ResetInAppMultiplierAndDuration(ComplexEventType eventType)
    {
        bool isApprovedPurchased = eventType == ComplexEventType.InApp_Purchase_Approved;
        bool isCanceledPurchased = eventType == ComplexEventType.InApp_Purchase_Canceled;
        bool isFailPurchased = eventType == ComplexEventType.InApp_Purchase_Fail;

        if(isApprovedPurchased || isCanceledPurchased || isFailPurchased)
        {
            _inAppMultiplier = 0;
            _inAppPUDuration = 0;
        }
    }
    #endregion

    #region Facebook Events
    /// <summary>
    /// Each flag is sent as the string TRUE or NULL rather than as a boolean.
    /// </summary>
    public static void LogFacebookStatusChangedEvent(bool didFacebookConnection, bool grantFriendsPermission, bool disconnectedFromFacebook, bool removedFriendPermission)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.DidFacebookConnection)] = didFacebookConnection ? "TRUE" : "NULL";
        parameters[GetParamName(AnalyticsParams.GrantFriendPermissions)] = grantFriendsPermission ? "TRUE" : "NULL";
        parameters[GetParamName(AnalyticsParams.DisconnectFromFacebook)] = disconnectedFromFacebook ? "TRUE" : "NULL";
        // If disconnected from FB, we have no permissions
        parameters[GetParamName(AnalyticsParams.RemoveFriendPermissions)] = disconnectedFromFacebook ? "TRUE" : "NULL";

        LogComplexEvent(ComplexEventType.FB_Status_Changed, false, parameters);
    }

    /// <summary>
    /// Remembers the button only on a click event; later permission, cancel and error events reuse
    /// it. Example: a click from SettingsFbConnect followed by a permissions-canceled event reports
    /// SettingsFbConnect for both.
    /// </summary>
    public static void LogFbConnectEvent(ComplexEventType eventType, ExtraData fbButtonType, string errorData = null)
    {
        var parameters = new Dictionary<string, object>();
        if (eventType == ComplexEventType.FB_Connect_Button_Clicked)
        {
            _latestFbButtonType = fbButtonType;
        }

        parameters[GetParamName(AnalyticsParams.FbButtonId)] = _latestFbButtonType.ToString();

        if (!string.IsNullOrEmpty(errorData))
        {
            parameters[GetParamName(AnalyticsParams.ErrorId)] = errorData;
        }

        LogComplexEvent(eventType, false, parameters);
    }
    #endregion
    #region Error
    /// <summary>
    /// Forwards a Unity log entry, with its condition, stack trace and log type name, as an
    /// Other_On_Error event.
    /// </summary>
    public static void LogError(string condition, string stackTrace, LogType type)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.Condition)] = condition;
        parameters[GetParamName(AnalyticsParams.StackTrace)] = stackTrace;
        parameters[GetParamName(AnalyticsParams.ErrorType)] = type.ToString();

        LogComplexEvent(ComplexEventType.Other_On_Error, false, parameters);
    }
    #endregion
    #region Tutorial
    /// <summary>
    /// Stops the timed Tutorial_Started event before sending Tutorial_Ended with the cash the
    /// player has left.
    /// </summary>
    public static void LogTutorialEnded(int playersCash)
    {
        EndSimpleTimedEvent(SimpleEventType.Tutorial_Started);

        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.CashLeft)] = playersCash;

        LogComplexEvent(ComplexEventType.Tutorial_Ended, false, parameters);
    }
    #endregion

    #region Avatar
    /// <summary>
    /// Skipped when no current avatar exists. Otherwise it logs the previous and new avatar and
    /// then sets AvatarName on the profile.
    /// </summary>
    public static void LogAvatarChange(string previousPlayerAvatar, string currentPlayerAvatar)
    {
        if (JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar == null)
        {
            return;
        }

        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PreviousAvatarName)] = previousPlayerAvatar;
        parameters[GetParamName(AnalyticsParams.AvatarName)] = currentPlayerAvatar;

        LogComplexEvent(ComplexEventType.Avatar_Change.ToString(), false, parameters);

        // Send current avatar
        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateSet(PlayerData.AvatarName.ToString(), currentPlayerAvatar);
        SyncAnalyticsData(syncRequest);
    }

    #endregion
    #region Chest
    /// <summary>
    /// Avatar prizes add the avatar name. Duplicates also add credits gained and claimed, and push
    /// the new credit total to the profile before the event is sent.
    /// </summary>
    public static void LogReceivedChest(RecivedChest recivedChest)
    {
        var parameters = new Dictionary<string, object>();

        parameters[GetParamName(AnalyticsParams.PrizeType)] = recivedChest.PrizeType.ToString();
        parameters[GetParamName(AnalyticsParams.PrizeAmount)] = recivedChest.PrizeAmount;
        parameters[GetParamName(AnalyticsParams.ChestID)] = recivedChest.ChestID;

        parameters[GetParamName(AnalyticsParams.ChestType)] = recivedChest.ChestType;
        parameters[GetParamName(AnalyticsParams.ChestType)] = recivedChest.ChestType.ToString();
        parameters[GetParamName(AnalyticsParams.ChestPrice)] = recivedChest.ChestPrice;
        parameters[GetParamName(AnalyticsParams.ChestTrigger)] = recivedChest.ChestTrigger.ToString();

        // for Avatar chest
        if (recivedChest.PrizeType == PrizeType.Avatar || recivedChest.PrizeType == PrizeType.SpecialAvatar)
        {
            parameters[GetParamName(AnalyticsParams.AvatarName)] = recivedChest.AvatarName;
            parameters[GetParamName(AnalyticsParams.IsAvatarDuplicate)] = recivedChest.IsAvatarDuplicate;
        }

        // IsAvatarDuplicate is included for every chest, not only for avatar prizes.
        parameters[GetParamName(AnalyticsParams.IsAvatarDuplicate)] = recivedChest.IsAvatarDuplicate;

        if (recivedChest.IsAvatarDuplicate)
        {
            parameters[GetParamName(AnalyticsParams.AvatarCreditsGained)] = recivedChest.AvatarCreditsGained;
            parameters[GetParamName(AnalyticsParams.AvatarCreditsClaimed)] = recivedChest.AvatarCreditsClaimed;
            UpdatePirateCredits(recivedChest);
        }
        
        LogComplexEvent(ComplexEventType.Receive_Chest, false, parameters);
    }

    /// <summary>
    /// Sets PirateCredits to the chest's total credits plus the credits just gained. Example: 40
    /// and 10 give 50.
    /// </summary>
    public static void UpdatePirateCredits(RecivedChest recivedChest)
    {
        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateSet(PlayerData.PirateCredits.ToString(), recivedChest.TotalAvatarCredits + recivedChest.AvatarCreditsGained);
        SyncAnalyticsData(syncRequest);
    }

    /// <summary>
    /// Popup and Support origins both map to AvatarChestToken. Buy and any origin not listed map to
    /// AvatarChestBought.
    /// </summary>
    public static ChestTrigger GetChestTriggerFromOrigin(PirateAvatarChestOrigin origin)
    {
        switch (origin)
        {
            case PirateAvatarChestOrigin.Tutorial:
                return ChestTrigger.TutorialAvatarChest;
                

            case PirateAvatarChestOrigin.Popup:
                return ChestTrigger.AvatarChestToken;
            case PirateAvatarChestOrigin.Support:
                return ChestTrigger.AvatarChestToken;

            case PirateAvatarChestOrigin.PirateCredit:
                return ChestTrigger.AvatarCreditsClaimed;

            case PirateAvatarChestOrigin.Buy:
                return ChestTrigger.AvatarChestBought;
            default:
                return ChestTrigger.AvatarChestBought;
        }
    }

    #endregion
    #region Share Game
    public static void LogShareGame(ShareGameTrigger shareGameTrigger)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.Trigger)] = shareGameTrigger.ToString();

        LogComplexEvent(ComplexEventType.Share, false, parameters);
    }
    #endregion
    #region Popups
    /// <summary>
    /// Unpacks the popup data and forwards it to the detailed overload; the close overload below
    /// does the same with the action taken.
    /// </summary>
    public static void LogPopupOpened(AnalyticsPopupData analyticsPopupData)
    {
        LogPopupOpened(analyticsPopupData.PopupType, analyticsPopupData.PopupTrigger, analyticsPopupData.TriggerData, analyticsPopupData.InAppItemId);
    }

    /// <summary>
    /// Popup_Opened is sent as a timed event, and LogPopupClosed stops it. Out-of-spins and
    /// out-of-cash popups also report store eligibility.
    /// </summary>
    public static void LogPopupOpened(MessagePopup.PopupType popupType, PopupTrigger popupTrigger = PopupTrigger.None, int triggerData = -1, string InAppItemId = "")
    {
        var parameters = new Dictionary<string, object>();
        
        LogPopup(parameters, popupType, popupTrigger, triggerData, InAppItemId);
        if (popupType == MessagePopup.PopupType.OutOfSpins || popupType == MessagePopup.PopupType.OutOfCash)
        {
            parameters[GetParamName(AnalyticsParams.StoreEligible)] = IsStoreEligible();
        }

        LogComplexEvent(ComplexEventType.Popup_Opened, true, parameters);
    }

    public static void LogPopupClosed(AnalyticsPopupData analyticsPopupData)
    {
        LogPopupClosed(analyticsPopupData.PopupType, analyticsPopupData.ActionTaken, analyticsPopupData.PopupTrigger, analyticsPopupData.TriggerData, analyticsPopupData.InAppItemId);
    }

    public static void LogPopupClosed(MessagePopup.PopupType popupType, ExtraData actionTaken, PopupTrigger popupTrigger = PopupTrigger.None, int triggerData = -1, string InAppItemId = "")
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PopupActionTaken)] = actionTaken.ToString();
        LogPopup(parameters, popupType, popupTrigger, triggerData, InAppItemId);
        
        LogComplexEvent(ComplexEventType.Popup_Closed, false, parameters);
        // The close event is logged before the timed open event is stopped.
        EndComplexTimedEvent(ComplexEventType.Popup_Opened);
    }
    #endregion
    #region Friends By Code
    public static void LogAddFriendByCodeClicked()
    {
        LogSimpleEvent(SimpleEventType.Code_Invite_Open, false);
    }

    public static void LogFriendRequestSent(string friendSecretKey)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.RemoteUserID)] = friendSecretKey;

        LogComplexEvent(ComplexEventType.FriendByCode_Sent, false, parameters);
    }
    #endregion
    #region  Utiliy Functions
    /// <summary>
    /// Adds the popup type in every case, the in-app item id when non-empty, the trigger unless it
    /// is None, and the trigger data only for Chest. Example: Chest with 3 gives PopupTrigger Chest
    /// and PopupTriggerData 3, while Bottle with 3 adds no trigger data.
    /// </summary>
    private static void LogPopup(Dictionary<string, object> parameters, MessagePopup.PopupType popupType, PopupTrigger popupTrigger, int triggerData, string inAppItemId)
    {
        parameters[GetParamName(AnalyticsParams.PopupType)] = popupType.ToString();
        
        if (!string.IsNullOrEmpty(inAppItemId))
        {
            parameters[GetParamName(AnalyticsParams.InAppItemId)] = inAppItemId;
        }

        if (popupTrigger == PopupTrigger.None)
        {
            return;
        }

        parameters[GetParamName(AnalyticsParams.PopupTrigger)] = popupTrigger.ToString();
        if (popupTrigger != PopupTrigger.Chest)
        {
            return;
        }

        parameters[GetParamName(AnalyticsParams.PopupTriggerData)] = triggerData;
    }
    #endregion

    #region Move to new island
    /// <summary>
    /// Sets IslandID to the next level, so completing island 5 records 6.
    /// </summary>
    public static void LogMoveToNewIsland(int islandLevel)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.CompleteIslandLevel)] = islandLevel;

        LogComplexEvent(ComplexEventType.General_Move_To_New_Island, false, parameters);

        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateSet(PlayerData.IslandID.ToString(), (islandLevel + 1));
        SyncAnalyticsData(syncRequest);
    }
    #endregion

    #region Rating Events
    public static void LogRating(int rating)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.RatingValue)] = rating;

        LogComplexEvent(ComplexEventType.Rating_User_Rated, false, parameters);
    }
    #endregion

    #region Attack
    public static void LogAttackOpenedFriends()
    {
        _attackOpenFriendsList = true;
    }

    public static void LogAttackOpenedRevenge()
    {
        _attackOpenRevengeList = true;
    }
    #endregion
    #region PowerUp store Events
    /// <summary>
    /// Records the source scene and trigger for LogPowerUpStoreClose. StoreType marks power-up
    /// store events as separate from the regular store.
    /// </summary>
    public static void LogPowerUpStoreOpen(PowerUpStoreOpenTrigger trigger)
    {
        SetStoreSourceState();

        _powerUpStoreOpenTrigger = trigger;

        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.StoreOpenTrigger)] = trigger.ToString();
        parameters[GetParamName(AnalyticsParams.StoreType)] = StoreType.PowerUp.ToString();

        LogComplexEvent(ComplexEventType.Store_Open, false, parameters);
    }

    /// <summary>
    /// Reports the trigger and scene saved at open together with the in-app counter, which only
    /// LogStoreOpen resets, and then stops the Store_Open timing.
    /// </summary>
    public static void LogPowerUpStoreClose()
    {
        var parameters = new Dictionary<string, object>();

        parameters[GetParamName(AnalyticsParams.SrcScene)] = _storeSourceState;
        parameters[GetParamName(AnalyticsParams.StoreOpenTrigger)] = _powerUpStoreOpenTrigger.ToString();
        parameters[GetParamName(AnalyticsParams.TotalInAppItemsBought)] = _totalInAppItemsBought;
        parameters[GetParamName(AnalyticsParams.StoreType)] = StoreType.PowerUp.ToString();

        LogComplexEvent(ComplexEventType.Store_Close, false, parameters);
        EndComplexTimedEvent(ComplexEventType.Store_Open);
    }
    #endregion
    #region Store View Cash / Spins
    /// <summary>
    /// Starting the cash page timing stops the spins page timing, so switching tabs closes the
    /// previous page's timer. LogStoreViewSpinsPage mirrors this.
    /// </summary>
    public static void LogStoreViewCashPage()
    {
        LogSimpleEvent(SimpleEventType.Store_View_Cash_Page, true);
        EndSimpleTimedEvent(SimpleEventType.Store_View_Spins_Page);
    }

    public static void LogStoreViewSpinsPage()
    {
        LogSimpleEvent(SimpleEventType.Store_View_Spins_Page, true);
        EndSimpleTimedEvent(SimpleEventType.Store_View_Cash_Page);
    }
    #endregion

    /// <summary>
    /// The source is MyIslands when the island map popup is active; otherwise it is the name of the
    /// current transition state.
    /// </summary>
    private static void SetStoreSourceState()
    {
        _storeSourceState = JellySingletonHolder<GUIManager, GUIManager>.Instance.IslandMapPopup.isActiveAndEnabled ? "MyIslands" : JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState.ToString();
    }
    #region Utility Get Functions
    /// <summary>
    /// All three helpers return the enum member name unchanged.
    /// </summary>
    private static string GetParamName(AnalyticsParams paramId)
    {
        return paramId.ToString();
    }

    private static string GetEventName(SimpleEventType eventId)
    {
        return eventId.ToString();
    }

    private static string GetEventName(ComplexEventType eventId)
    {
        return eventId.ToString();
    }
    #endregion

    #region Claim
    /// <summary>
    /// Adds to the session claim totals. The bucket counts as full only when the claim equals the
    /// capacity. Example: 300 of 300 gives true, while 299 gives false.
    /// </summary>
    public static void LogCashClaim(int claimAmount, int maxCapacity)
    {
        _totalClaimAmount += claimAmount;
        _totalClaims++;

        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.ClaimAmount)] = claimAmount;
        parameters[GetParamName(AnalyticsParams.CashBucketCapacity)] = maxCapacity;
        parameters[GetParamName(AnalyticsParams.IsBucketFullAtClaim)] = claimAmount == maxCapacity;

        LogComplexEvent(ComplexEventType.Claim_Cash, false, parameters);
    }
    #endregion

    #region Pirate Bought
    /// <summary>
    /// UserCashRate is the total cash rate read from CompletedIslandsDataManager at the moment of
    /// logging.
    /// </summary>
    public static void LogPirateBought(int islandLevel, int pirateLevel, int piratePrice, int pirateCashRate)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PirateIslandLevel)] = islandLevel;
        parameters[GetParamName(AnalyticsParams.PirateLevel)] = pirateLevel;
        parameters[GetParamName(AnalyticsParams.PiratePrice)] = piratePrice;
        parameters[GetParamName(AnalyticsParams.PirateCashRate)] = pirateCashRate;
        parameters[GetParamName(AnalyticsParams.UserCashRate)] = CompletedIslandsDataManager.GetTotalCashRate();

        LogComplexEvent(ComplexEventType.Pirate_Bought, false, parameters);
    }
    #endregion

    #region Incetive
    /// <summary>
    /// PopupTrigger is fixed to Bottle. Each reward adds a key named after its type with its
    /// amount, so two rewards of one type leave only the later amount.
    /// </summary>
    public static void LogIncentiveRewards(TalviVoDuple[] rewardDuples, string incentiveProvider = null, bool isIncentiveComplete = true)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PopupTrigger)] = PopupTrigger.Bottle.ToString();
        parameters[GetParamName(AnalyticsParams.IncentiveProvider)] = incentiveProvider;

        if (isIncentiveComplete)
        {
            parameters[GetParamName(AnalyticsParams.IncentiveComplete)] = true;
        }

        if (rewardDuples != null)
        {
            foreach (TalviVoDuple duple in rewardDuples)
            {
                parameters[duple.Type.ToString()] = duple.Amount;
            }
        }

        LogComplexEvent(ComplexEventType.Incentive_End, false, parameters);
    }

    /// <summary>
    /// The chest id is sent as a string. remainingVideoBonuses is written even when it is null.
    /// </summary>
    public static void LogIncentiveEnd(PirateKings.Managers.Analytics.IncentiveTrigger trigger, int? chestId = null, string incentiveProvider = null, bool isIncentiveComplete = false, byte? remainingVideoBonuses = null)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PopupTrigger)] = trigger.ToString();
        parameters[GetParamName(AnalyticsParams.IncentiveProvider)] = incentiveProvider;

        if (chestId.HasValue)
        {
            parameters[GetParamName(AnalyticsParams.ChestID)] = chestId.ToString();
        }

        // Completed incentives feed the daily bonus video count and the steal hint flag.
        if (isIncentiveComplete)
        {
            parameters[GetParamName(AnalyticsParams.IncentiveComplete)] = true;
            CheckForDailyBounusVideo(trigger);
            if (trigger == PirateKings.Managers.Analytics.IncentiveTrigger.Steal)
            {
                _isStealRvHintUsed = true;
            }
        }

        parameters[GetParamName(AnalyticsParams.remainingVideoBonuses)] = remainingVideoBonuses;

        LogComplexEvent(ComplexEventType.Incentive_End, false, parameters);
    }
    #endregion

    #region Auto Spin
    public static void LogAutoSpinStart(int autoSpinId)
    {
        var parameters = new Dictionary<string, object> {{AnalyticsParams.AutoSpinID.ToString(), autoSpinId}};

        LogComplexEvent(ComplexEventType.AutoSpin_Start, false, parameters);
    }

    public static void LogAutoSpinEnd(int autoSpinId, int totalAutoSpinUsed, bool isStopedByUser)
    {
        var parameters = new Dictionary<string, object> {{AnalyticsParams.AutoSpinID.ToString(), autoSpinId}, {AnalyticsParams.TotalAutoSpinUsed.ToString(), totalAutoSpinUsed}, {AnalyticsParams.AutoSpinStopbyUser.ToString(), isStopedByUser}};

        LogComplexEvent(ComplexEventType.AutoSpin_End, false, parameters);
    }
    #endregion

    #region Language Settings
    public static void LogLanguageChange(string newLanguageName)
    {
        var parameters = new Dictionary<string, object>();
        parameters[AnalyticsParams.AppLanguage.ToString()] = newLanguageName;

        LogComplexEvent(ComplexEventType.Set_AppLanguage, false, parameters);
    }
    #endregion

    #region Out Of Spins Flow
    public static void LogOutOfSpinsFlowStart(FunnelTrigger trigger)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.Trigger)] = trigger.ToString();

        LogComplexEvent(ComplexEventType.Out_Of_Spins_Flow_Start, false, parameters);
    }
    #endregion
    #region Private Properties
    /// <summary>
    /// Both properties are resolved from the service locator on each access.
    /// </summary>
    private static CKMClient CkmClient { get { return JellyServiceLocator.CkmClient; } }
    private static PirateKings.Managers.IncentiveManager.IIncentiveManager IncentiveManager { get { return JellyServiceLocator.IncentiveManager; } }
    #endregion

    #region Invite
    /// <summary>
    /// Reports invites accumulated since the last close as a timed event, then zeroes the count.
    /// Example: sends of 3 and 2 give NumberOfInvites 5 and InviteSent true.
    /// </summary>
    public static void LogInvitePopupClosed(bool invitedAll, ExtraData buttonUsedToOpenPopup, PopupTrigger popupTrigger)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>(3);
        parameters[GetParamName(AnalyticsParams.InviteSent)] = _totalInvitesSent > 0;
        parameters[GetParamName(AnalyticsParams.InviteButtonId)] = buttonUsedToOpenPopup.ToString();
        parameters[GetParamName(AnalyticsParams.NumberOfInvites)] = _totalInvitesSent;
        parameters[GetParamName(AnalyticsParams.InvitedAll)] = invitedAll;
        if (popupTrigger != PopupTrigger.None)
        {
            parameters[GetParamName(AnalyticsParams.PopupTrigger)] = popupTrigger.ToString();
        }
        LogComplexEvent(ComplexEventType.Invite_Close, true, parameters);

        _totalInvitesSent = 0;
    }

    /// <summary>
    /// Only the sent event adds to the running count and to the profile's TotalInvitesSent. Other
    /// invite events just report the number given.
    /// </summary>
    public static void LogInviteFbAction(ComplexEventType eventType, int numberOfInvites, ExtraData buttonUsedToOpenPopup)
    {
        if (eventType == ComplexEventType.Invite_FB_Invites_Sent)
        {
            _totalInvitesSent += numberOfInvites;

            IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateAdd(PlayerData.TotalInvitesSent.ToString(), numberOfInvites);
            SyncAnalyticsData(syncRequest);
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>(1);
        parameters[GetParamName(AnalyticsParams.NumberOfInvites)] = numberOfInvites;
        parameters[GetParamName(AnalyticsParams.InviteButtonId)] = buttonUsedToOpenPopup.ToString();
        LogComplexEvent(eventType, true, parameters);
    }
    #endregion

    #region Wooden chest
    /// <summary>
    /// Resets the per-visit earnings and video counters, then starts the timed
    /// Daily_Bonus_Enter_Scene event.
    /// </summary>
    public static void LogDailyBonusEnter(string trigger, bool hasFreeSpin, bool canOpenChest)
    {
        ResetDailyEarnings();
        _videoAvailable = false;
        _videosWatchedInDailyBounsSession = 0;

        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.Trigger)] = trigger;
        parameters[GetParamName(AnalyticsParams.DailyHasFreeSpin)] = hasFreeSpin;
        parameters[GetParamName(AnalyticsParams.DailyCanOpenChest)] = canOpenChest;
        LogComplexEvent(ComplexEventType.Daily_Bonus_Enter_Scene, true, parameters);
    }

    public static void DailyBonusVideoIsAvailable()
    {
        _videoAvailable = true;
    }

    /// <summary>
    /// Reports the visit, stops the enter timing, and clears the chest, free-spin and pay-table
    /// flags. Earnings and video counters are cleared at the next enter instead.
    /// </summary>
    public static void LogDailyBonusExit()
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.DailyOpenedPayTable)] = DailyBounsOpenPayTable;
        parameters[GetParamName(AnalyticsParams.DailyUsedFreeSpin)] = _usedFreeCoin;
        parameters[GetParamName(AnalyticsParams.DailyOpenedChest)] = _openedChest;

        parameters[GetParamName(AnalyticsParams.DailyBonusChestPrize)] = _dailyChestEarnings;
        parameters[GetParamName(AnalyticsParams.DailyBonusSlotMachinePrize)] = _cashEarnedFromSlotinScene;
        parameters[GetParamName(AnalyticsParams.CashEarnedFromSlotMachine)] = _cashEarnedFromSlotinSession;

        parameters[GetParamName(AnalyticsParams.VideosWatched)] = _videosWatchedInDailyBounsSession;
        parameters[GetParamName(AnalyticsParams.VideoAvailable)] = _videoAvailable;

        LogComplexEvent(ComplexEventType.Daily_Bonus_Exit_Scene, true, parameters);
        EndComplexTimedEvent(ComplexEventType.Daily_Bonus_Enter_Scene);
        _openedChest = false;
        _usedFreeCoin = false;
        DailyBounsOpenPayTable = false;
    }

    /// <summary>
    /// Only slot-machine incentives count as daily bonus videos.
    /// </summary>
    private static void CheckForDailyBounusVideo(PirateKings.Managers.Analytics.IncentiveTrigger trigger)
    {
        if (trigger == PirateKings.Managers.Analytics.IncentiveTrigger.SlotMachine)
        {
            _videosWatchedInDailyBounsSession++;
        }
    }

    /// <summary>
    /// A free spin marks the visit as having used it; every spin adds 1 to TotalDailySpins on the
    /// profile.
    /// </summary>
    public static void LogDailySpin(ExtraData spinActionBtn, bool isFreeSpin)
    {
        if (isFreeSpin)
        {
            _usedFreeCoin = true;
        }
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.DailySpinButtonId)] = spinActionBtn.ToString();
        parameters[GetParamName(AnalyticsParams.DailyIsFreeCoin)] = isFreeSpin;

        LogComplexEvent(ComplexEventType.Daily_Bonus_Start_Spin, false, parameters);

        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateAdd(PlayerData.TotalDailySpins.ToString(), 1);
        SyncAnalyticsData(syncRequest);
    }

    public static void LogDailyLockedChestClicked(int numberOfDaysLeft)
    {
        if (!_lockedChestClicked)
        {
            _lockedChestClicked = true;
            var parameters = new Dictionary<string, object>();
            parameters[GetParamName(AnalyticsParams.DailyLockedChestNumberOfDaysLeft)] = numberOfDaysLeft;
            LogComplexEvent(ComplexEventType.Daily_Bonus_Locked_Chest_Clicked, false, parameters);
        }
    }

    /// <summary>
    /// Marks the visit and adds 1 to TotalChestsOpened on the profile; no event is sent here.
    /// </summary>
    public static void LogDailyChestOpened(int wonAmount)
    {
        _openedChest = true;
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        IAnalyticsSyncRequest syncRequest = AnalyticsSyncRequestFactory.CreateAdd(PlayerData.TotalChestsOpened.ToString(), 1);
        SyncAnalyticsData(syncRequest);
    }
    #endregion

    #region Attack
    /// <summary>
    /// Records the start time for the duration reported by LogAttackEnded and sends Attack_Start as
    /// a timed event.
    /// </summary>
    public static void LogAttackStarted(bool wasAfterDisconnection)
    {
        _timeStartedAttack = Time.time;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.WasAfterDisconnection)] = wasAfterDisconnection;
        LogComplexEvent(ComplexEventType.Attack_Start, true, parameters);
    }

    public static void LogAttackEnded(SimplePlayer attackedUser, AttackResult attackResult, int islandLevel, IslandItemType islandItemType, int islandItemLevel, string islandItemId, bool wasAfterDisconnection, string victimPublicId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Duration is floored whole seconds. Example: a start at 100.2 and an end at 163.9 give
        // 63.
        parameters[GetParamName(AnalyticsParams.AttackDuration)] = Mathf.FloorToInt(Time.time - _timeStartedAttack);
        parameters[GetParamName(AnalyticsParams.AttackedUserStars)] = attackedUser.RankPoints;
        parameters[GetParamName(AnalyticsParams.AttackedUserType)] = attackedUser.PlayerType.ToString();
        parameters[GetParamName(AnalyticsParams.AttackResult)] = attackResult.ToString();
        parameters[GetParamName(AnalyticsParams.AttackIslandLevel)] = islandLevel;
        parameters[GetParamName(AnalyticsParams.AttackItemType)] = islandItemType.ToString();
        parameters[GetParamName(AnalyticsParams.AttackItemLevel)] = islandItemLevel;
        parameters[GetParamName(AnalyticsParams.AttackItemId)] = islandItemId;
        parameters[GetParamName(AnalyticsParams.WasAfterDisconnection)] = wasAfterDisconnection;
        // Each flag is read and then cleared, so the next attack starts with all of them false.
        parameters[GetParamName(AnalyticsParams.AttackOpenFriendsList)] = _attackOpenFriendsList;
        _attackOpenFriendsList = false;
        parameters[GetParamName(AnalyticsParams.AttackOpenRevengeList)] = _attackOpenRevengeList;
        _attackOpenRevengeList = false;
        parameters[GetParamName(AnalyticsParams.AttackViewIsland)] = _attackViewIsland;
        _attackViewIsland = false;
        parameters[GetParamName(AnalyticsParams.TargetID)] = victimPublicId;

        LogComplexEvent(ComplexEventType.Attack_End, false, parameters);
    }

    public static void LogAttackViewIsland()
    {
        _attackViewIsland = true;
    }
    #endregion

    #region Steal
    /// <summary>
    /// Records the start time used by LogStealEnded and sends Steal_Start as a timed event.
    /// </summary>
    public static void LogStealStarted(bool wasAfterDisconnection)
    {
        _stealStartTime = Time.time;
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.WasAfterDisconnection)] = wasAfterDisconnection;
        LogComplexEvent(ComplexEventType.Steal_Start, true, parameters);
    }

    public static void LogStealEnded(int stealIslandId, int islandLevel, bool isTalviVo, bool wasAfterDisconnection, int stealAmount, bool isFriend, string victimPublicId, int predictedAmount)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.StealIslandId)] = stealIslandId;
        parameters[GetParamName(AnalyticsParams.StealIslandLevel)] = islandLevel;
        parameters[GetParamName(AnalyticsParams.StealFromTalviVo)] = isTalviVo;
        parameters[GetParamName(AnalyticsParams.WasAfterDisconnection)] = wasAfterDisconnection;
        parameters[GetParamName(AnalyticsParams.AmountStolen)] = stealAmount;
        parameters[GetParamName(AnalyticsParams.StolenFromFriend)] = isFriend;
        parameters[GetParamName(AnalyticsParams.StealDuration)] = Mathf.FloorToInt(Time.time - _stealStartTime);
        parameters[GetParamName(AnalyticsParams.TargetID)] = victimPublicId;
        parameters[GetParamName(AnalyticsParams.PredictedAmountStolen)] = predictedAmount;
        // UseRv appears only after a completed steal incentive, and the flag is cleared in either
        // case.
        if (_isStealRvHintUsed)
        {
            parameters[GetParamName(AnalyticsParams.UseRv)] = true;
        }
        _isStealRvHintUsed = false;


        LogComplexEvent(ComplexEventType.Steal_End, false, parameters);
        EndComplexTimedEvent(ComplexEventType.Steal_Start);
    }
    #endregion

    #region Leaderboard
    /// <summary>
    /// Leaderboard places are sent only when positive.
    /// </summary>
    public static void LogLeaderboardClose(int placeInGlobalLeaderboard, int placeInFriendsLeaderboard, bool seenAllLists)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>(3);
        if (placeInGlobalLeaderboard > 0)
        {
            parameters[GetParamName(AnalyticsParams.UserPlaceInGlobalLeaderboard)] = placeInGlobalLeaderboard;
        }
        if (placeInFriendsLeaderboard > 0)
        {
            parameters[GetParamName(AnalyticsParams.UserPlaceInFriendsLeaderboard)] = placeInFriendsLeaderboard;
        }
        parameters[GetParamName(AnalyticsParams.SeenAllLists)] = seenAllLists;
        LogComplexEvent(ComplexEventType.LeaderBoard_Close, false, parameters);
    }

    public static void LogLeaderboardOpen()
    {
        LogSimpleEvent(SimpleEventType.LeaderBoard_Open, false);
    }

    public static void LogLeaderboardViewIsland(SimplePlayer player, int usersPlaceInLeaderboards)
    {
        int globalPlayerPlaceInLeaderboard;
        string remoteUserId;

        LeaderboardData leaderboardData = JellyServiceLocator.LeaderboardDataManager.LeaderboardData;

        // Friends use the friends position and their Facebook id; everyone else uses the global
        // position and their public id.
        if (player.PlayerType == SimplePlayer.SimplePlayerType.Friend)
        {
            globalPlayerPlaceInLeaderboard = leaderboardData == null ? -1 : leaderboardData.LeaderboardPosition.FriendsPosition;
            remoteUserId = player.FBID.ToString();
        }
        else
        {
            globalPlayerPlaceInLeaderboard = leaderboardData == null ? -1 : leaderboardData.LeaderboardPosition.GlobalPosition;
            remoteUserId = player.PublicId;
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.LeaderboardUserType)] = player.PlayerType.ToString();
        // Both places are shifted by one. A missing leaderboard gives -1 and therefore 0. Example:
        // position 0 becomes 1.
        parameters[GetParamName(AnalyticsParams.UserPlaceInLeaderboard)] = globalPlayerPlaceInLeaderboard + 1;
        parameters[GetParamName(AnalyticsParams.UserStars)] = player.RankPoints;
        parameters[GetParamName(AnalyticsParams.PlaceInLeaderboard)] = usersPlaceInLeaderboards + 1;
        parameters[GetParamName(AnalyticsParams.RemoteUserID)] = remoteUserId;
        parameters[GetParamName(AnalyticsParams.IsMine)] = player.PlayerType == SimplePlayer.SimplePlayerType.Me;
        LogComplexEvent(ComplexEventType.LeaderBoard_View_Island, false, parameters);
    }
    #endregion

    #region Shop

    /// <summary>
    /// Keeps the open data for LogStoreClose, zeroes the bought counter and records the source
    /// scene. Special offer id and timer are added only when they are non-empty.
    /// </summary>
    public static void LogStoreOpen(PremiumStoreAnalytics analyticsData = null)
    {
        _premiumStoreAnalyticsData = analyticsData;
        _totalInAppItemsBought = 0;
        SetStoreSourceState();

        Dictionary<string, object> parameters = new Dictionary<string, object>();

        if (analyticsData != null)
        {
            parameters[GetParamName(AnalyticsParams.StoreOpenTrigger)] = analyticsData.OpeningTrigger.ToString();
             
            if (!string.IsNullOrEmpty(analyticsData.SpecialOfferId))
            {
                parameters[GetParamName(AnalyticsParams.SpecialOfferID)] = analyticsData.SpecialOfferId;    
            }
            if (!string.IsNullOrEmpty(analyticsData.SpecialOfferTimer))
            {
                parameters[GetParamName(AnalyticsParams.SpecialOfferTimer)] = analyticsData.SpecialOfferTimer;    
            }
        }

        parameters[GetParamName(AnalyticsParams.StoreEligible)] = IsStoreEligible();
        parameters[GetParamName(AnalyticsParams.SrcScene)] = _storeSourceState;
        parameters[GetParamName(AnalyticsParams.StoreType)] = StoreType.Regular.ToString();

        LogComplexEvent(ComplexEventType.Store_Open, false, parameters);
    }

    /// <summary>
    /// Repeats the open trigger and extra data only when open data was supplied, then stops the
    /// Store_Open timing.
    /// </summary>
    public static void LogStoreClose()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        if (_premiumStoreAnalyticsData != null)
        {
            parameters[GetParamName(AnalyticsParams.StoreOpenTrigger)] = _premiumStoreAnalyticsData.OpeningTrigger.ToString();
        }

        if (_premiumStoreAnalyticsData != null && _premiumStoreAnalyticsData.ExtraData != null)
        {
            parameters[GetParamName(AnalyticsParams.StoreTriggerData)] = _premiumStoreAnalyticsData.ExtraData;
        }

        parameters[GetParamName(AnalyticsParams.TotalInAppItemsBought)] = _totalInAppItemsBought;
        parameters[GetParamName(AnalyticsParams.SrcScene)] = _storeSourceState;

        LogComplexEvent(ComplexEventType.Store_Close, false, parameters);
        EndComplexTimedEvent(ComplexEventType.Store_Open);
    }
    #endregion

    #region Logging Gifting
    /// <summary>
    /// Starts a fresh close tally that later sends and claims update.
    /// </summary>
    public static void LogGiftScreenOpen()
    {
        _giftScreenCloseData = new GiftScreenCloseData();
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.GiftOpenTrigger)] = GiftOpenTrigger.ToString();
        parameters[GetParamName(AnalyticsParams.Sendable_IDs)] = SendableIds;
        parameters[GetParamName(AnalyticsParams.Gift_New)] = NumberOfNewGifts;
        LogComplexEvent(ComplexEventType.Gift_Screen_Open, false, parameters);
    }

    /// <summary>
    /// Also writes a trace log entry with the friend counts before sending the event.
    /// </summary>
    public static void LogGiftSendScreenOpen(string selectedGiftBoxId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.Sendable_ID)] = selectedGiftBoxId;
        parameters[GetParamName(AnalyticsParams.Screen_State)] = GiftSendScreenState.ToString();
        parameters[GetParamName(AnalyticsParams.GiftableFriends)] = NumberOfGiftableFriends;
        TraceLogSendScreenOpen();
        LogComplexEvent(ComplexEventType.Gift_Send_Screen_Open, false, parameters);
    }

    /// <summary>
    /// Search is added only when it was used.
    /// </summary>
    public static void LogShieldSendScreenClosed(string receiverFacebookId, bool searchUsed, string screenState)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.RecieverPublicID)] = receiverFacebookId;
        if (searchUsed)
        {
            parameters[AnalyticsParams.Search.ToString()] = true;
        }
        parameters[GetParamName(AnalyticsParams.Screen_State)] = screenState;

        LogComplexEvent(ComplexEventType.Shield_Send_Screen_Closed, false, parameters);
    }

    public static void LogShieldScreenClosed(PirateKings.Assets.Scripts.Managers.Analytics.ShieldActionType type)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.ShieldActionType)] = type.ToString();
        LogComplexEvent(ComplexEventType.Shield_Screen_Closed, false, parameters);
    }

    private static void TraceLogSendScreenOpen()
    {
        string message = string.Format("Gifting Send Screen Open, Number of Friends: {0}, Number of Giftable Friends: {1}", NumberOfFriends, NumberOfGiftableFriends);
        JellyServiceLocator.TraceLogManager.WriteEntry(message, "Main");
    }

    /// <summary>
    /// A null list gives 0. Otherwise it counts friends not yet sent a gift. Example: 5 friends
    /// with 2 already sent give 3.
    /// </summary>
    public static void SetNumOfGiftableFriends(IList<PirateKings.Managers.Gifting.GiftFriend> friends)
    {
        if (friends == null)
        {
            NumberOfGiftableFriends = 0;
            return;
        }
        int friendNumbers = 0;
        foreach (PirateKings.Managers.Gifting.GiftFriend friend in friends)
        {
            if (!friend.IsAlreadySentTo)
            {
                ++friendNumbers;
            }
        }
        NumberOfGiftableFriends = friendNumbers;
    }

    /// <summary>
    /// Updates the tally with the friend count and the gift id before logging; it needs
    /// LogGiftScreenOpen to have created the tally first.
    /// </summary>
    public static void LogGiftsSent(PirateKings.Web_Service.ServerObjects.Responses.SendGiftBoxResponse sendGiftBoxResponse, string giftId)
    {
        _giftScreenCloseData.UpdateNumberOfFriendsSentGift(NumberofGiftsSent);
        _giftScreenCloseData.UPdateNumberOfUniqueGiftsSent(giftId);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.sendableID)] = giftId; 
        parameters[GetParamName(AnalyticsParams.Number_Gifts_Sent)] = NumberofGiftsSent;
        parameters[GetParamName(AnalyticsParams.Sent_All)] = GiftingSentAll;
        TraceLogGiftSent();
        LogComplexEvent(ComplexEventType.Gifts_Sent, false, parameters);
    }

    private static void TraceLogGiftSent()
    {
        string message = string.Format("Gift Sent, Number of Friends gift was sent to: {0}, was sent to all: {1}", NumberofGiftsSent, GiftingSentAll);
        JellyServiceLocator.TraceLogManager.WriteEntry(message, "Main");
    }

    // @giftId is the sentGiftBoxId because a GiftClaimed Event should have the same gift ID as the Sent Event.
    public static void LogGiftClaimed(string giftId, List<Web_Service.ServerObjects.DataObjects.ValuablesAmountData> valuablesAmountData, string userPublicId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.GiftID)] = giftId;
        Dictionary<string, int> giftsTypeAmounts = GetGiftsTypeAndAmounts(valuablesAmountData);
        parameters[GetParamName(AnalyticsParams.Gift_Type_Amount)] = giftsTypeAmounts;
        parameters[GetParamName(AnalyticsParams.Sender_Public_ID)] = userPublicId;
        TraceLogGiftClaimed(giftsTypeAmounts);
        LogComplexEvent(ComplexEventType.Gift_Claimed, false, parameters);
    }

    private static void TraceLogGiftClaimed(Dictionary<string, int> giftsTypesAndAmounts)
    {
        string message = string.Format("Gift claimed: {0}", giftsTypesAndAmounts);
        JellyServiceLocator.TraceLogManager.WriteEntry(message, "Main");
    }

    /// <summary>
    /// Maps each valuable's type name to its amount and feeds each one to the close tally. Add
    /// throws if the same type appears twice.
    /// </summary>
    private static Dictionary<string, int> GetGiftsTypeAndAmounts(List<Web_Service.ServerObjects.DataObjects.ValuablesAmountData> valuablesAmountData)
    {
        Dictionary<string, int> giftsTypeAmounts = new Dictionary<string, int>();
        foreach (Web_Service.ServerObjects.DataObjects.ValuablesAmountData valuable in valuablesAmountData)
        {
            giftsTypeAmounts.Add(valuable.Valuable.ToString(), valuable.Amount);
            _giftScreenCloseData.GiftClaimed(valuable);
        }
        return giftsTypeAmounts;
    }

    /// <summary>
    /// Totals that are zero are left out of the close event.
    /// </summary>
    public static void LogGiftScreenClose()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object> { { GetParamName(AnalyticsParams.Sendable_IDs), SendableIds } };
        LogGiftScreenCloseParameterAdder(AnalyticsParams.Total_Claimed_Gifts, _giftScreenCloseData.NumberOfClaimedGifts, parameters);
        LogGiftScreenCloseParameterAdder(AnalyticsParams.Total_Sent_Gifts, _giftScreenCloseData.NumberOfUniqueGiftsSent, parameters);
        LogGiftScreenCloseParameterAdder(AnalyticsParams.Total_Friend_Sent, _giftScreenCloseData.NumberOfFriendsSentGift, parameters);
        LogGiftScreenCloseParameterAdder(AnalyticsParams.Gift_Total_spins_claimed, _giftScreenCloseData.NumberOfSpinsClaimed, parameters);
        LogGiftScreenCloseParameterAdder(AnalyticsParams.Gift_Total_cash_claimed, _giftScreenCloseData.NumberOfCashClaimed, parameters);
        LogGiftScreenCloseParameterAdder(AnalyticsParams.Gift_Total_shields_claimed, _giftScreenCloseData.NumberOfShieldsClaimed, parameters);
        LogGiftScreenCloseParameterAdder(AnalyticsParams.Gift_Total_coins_claimed, _giftScreenCloseData.NumberOfCoinsClaimed, parameters);
        LogComplexEvent(ComplexEventType.Gift_Screen_Close, false, parameters);
    }

    private static void LogGiftScreenCloseParameterAdder(AnalyticsParams analyticsParams, int value, Dictionary<string, object> parameters)
    {
        if (value != 0)
            parameters[GetParamName(analyticsParams)] = value;
    }

    /// <summary>
    /// Copies the gift box ids into a new array, replacing the previous one.
    /// </summary>
    public static void SetGiftsSendableIds(List<Web_Service.ServerObjects.DataObjects.GiftBoxData> giftBoxs)
    {
        List<string> sendableIds = new List<string>();
        foreach (Web_Service.ServerObjects.DataObjects.GiftBoxData giftBox in giftBoxs)
        {
            sendableIds.Add(giftBox.Id);
        }
        SendableIds = sendableIds.ToArray();
    }

    private static void GiftingSuperProperties()
    {
        if (!LoginResponseContainer.LoginResponse.Variables.gifting_enabled)
            return;
    }

    /// <summary>
    /// Compares gift status with NotAlreadyOpen by their underlying integers, since the two are
    /// different enum types.
    /// </summary>
    public static void CountNumberOfNewGifts(List<Web_Service.ServerObjects.DataObjects.GiftData> gifts)
    {
        int numberOfNewGifts = 0;
        foreach (Web_Service.ServerObjects.DataObjects.GiftData gift in gifts)
        {
            if ((int)gift.Status == (int)Web_Service.ServerObjects.DataObjects.GiftGetRequestType.NotAlreadyOpen)
            {
                ++numberOfNewGifts;
            }
        }
        NumberOfNewGifts = numberOfNewGifts;
    }
    #endregion

    #region matie
    public static void LogMatiesInviteScreenOpen(InviteMatiesSource source)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.MatiesSrc)] = source.ToString();

        LogComplexEvent(ComplexEventType.Maties_Send_Screen_Open, false, parameters);
    }

    public static void LogShareMyCodeClicked(string linkId, ShareMyCodeButtonType buttonType)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.LinkID)] = linkId;
        parameters[GetParamName(AnalyticsParams.ButtonID)] = buttonType.ToString();

        LogComplexEvent(ComplexEventType.ShareMyCode_Clicked, false, parameters);
    }

    public static void LogMyMatiesScreenOpen(string source, string screenState, int totalMaties)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.MatiesSrc)] = source;
        parameters[GetParamName(AnalyticsParams.ScreenState)] = screenState;
        parameters[GetParamName(AnalyticsParams.TotalMaties)] = totalMaties;

        LogComplexEvent(ComplexEventType.MyMaties_Screen_Open, false, parameters);
    }

    public static void LogMatiesRequestsCount(int newRequestsCount, int pendingRequests)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.NewRequests)] = newRequestsCount;
        parameters[GetParamName(AnalyticsParams.PendingRequests)] = pendingRequests;

        LogComplexEvent(ComplexEventType.Maties_Requests, false, parameters);
    }

    /// <summary>
    /// Sends the key the caller set and then clears it, so a second call without a new key sends
    /// null.
    /// </summary>
    public static void LogMatiesApproved()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.RemoteUserID)] = ApprovedMatieSecretKey;

        LogComplexEvent(ComplexEventType.Maties_Approved, false, parameters);
        ApprovedMatieSecretKey = null;
    }

    public static void LogMatiesDeclined()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.RemoteUserID)] = DeclinedMatieSecretKey;

        LogComplexEvent(ComplexEventType.Maties_Declined, false, parameters);
        DeclinedMatieSecretKey = null;
    }

    public static void LogMateyRemoved()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.RemoteUserID)] = RemovedMatieSecretkey;

        LogComplexEvent(ComplexEventType.Maties_Remove, false, parameters);
        RemovedMatieSecretkey = null;
    }

    public static void LogMyMatiesClosed(int totalNumOfMaties)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.TotalMaties)] = totalNumOfMaties;

        LogComplexEvent(ComplexEventType.MyMaties_Screen_Close, false, parameters);
    }
    #endregion
}
