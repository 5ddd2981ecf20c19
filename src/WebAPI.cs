/// <summary>
/// Collects the server endpoints as relative path constants in the nested Functions class. Each
/// path carries its own prefix segment, such as v3.2/, v3.5/ or v4.0/, and a few, like test,
/// promo/use and facebook/purchase/cancel, have none. Moving one endpoint to a new prefix therefore
/// means editing only its constant. These are const fields, so their values are compiled into every
/// use, and referencing code must be rebuilt after a change. Both classes are internal, so only
/// this assembly can read the paths.
/// </summary>
class WebAPI
{
    internal static class Functions
    {
        internal const string LOGIN = "v4.0/login";
        internal const string SET_ATTRIBUTION_DATA = "v3.3/change/attributiondata";
        internal const string CHANGE_SETTINGS = "v3.2/change/settings";
        internal const string CHANGE_NAME = "v3.2/change/name";
        internal const string GET_STATISTICS = "v3.2/stats/get";
        internal const string SPIN_WHEEL = "v3.3/spin/wheel";
        internal const string SPIN_WHEEL_LEGACY = "v3.3/spin/wheelLegacy";
        internal const string SPIN_SLOT_MACHINE = "v3.2/spin/slot";
        internal const string GET_SLOT_SPIN_AMOUNT = "v3.2/spin/slot/get";
        internal const string OPEN_CHEST = "v3.2/slot/chest";
        internal const string ISLAND_REPAIR_ITEM = "v3.2/island/repair";
        internal const string ISLAND_UPGRADE_ITEM = "v3.2/island/upgrade";
        internal const string ISLAND_FINISH = "v3.3/island/finish";
        internal const string HANDLE_APP_STORE_PURCHASE = "v3.2/appstore";
        internal const string HANDLE_GOOGLE_STORE_PURCHASE = "v3.2/googlestore";
        internal const string GET_PREMIUM_ITEM_INFO = "v3.2/shop/info";
        internal const string ATTACK_RANDOM = "v3.2/attack/random";
        internal const string ATTACK_FRIEND = "v4.0/attack/friend";
        internal const string ATTACK_REVENGE = "v3.2/attack/revenge";
        internal const string STEAL = "v3.2/attack/steal";
        internal const string VIEW_ISLAND_REVENGE = "v3.2/island/view/revenge";
        internal const string VIEW_ISLAND_PLAYER = "v4.0/island/view";
        internal const string VIEW_ISLAND_NEWS = "v3.2/island/view/news";
        internal const string TEST = "test";
        internal const string USE_PROMO_CODE = "promo/use";
        internal const string CHEAT = "v3.2/cheat";
        internal const string INVITE_COMPLETE = "v3.2/invite/complete";
        internal const string SET_REFERRAL = "v3.2/change/referral";
        internal const string CHANGE_PUSH = "v3.2/change/notification";
        internal const string FACEBOOK_PREMIUM_STATUS = "v3.2/facebook/purchase/status";
        internal const string FACEBOOK_PREMIUM_INIT = "v3.2/facebook/purchase/init";
        internal const string FACEBOOK_PREMIUM_CANCEL = "facebook/purchase/cancel";
        internal const string COMPLETED_ISLAND_UPGRADE = "v3.2/island/completed/upgrade";
        internal const string COMPLETED_ISLAND_CLAIM = "v3.2/island/completed/claim";
        internal const string SET_LANGUAGE = "v3.5/set/language";
        internal const string GET_LANGUAGE = "v3.5/get/language";
        internal const string GET_MY_PIRATE_AVATARS = "v3.4/mypirates/get";
        internal const string SET_PLAYER_PIRATE_AVATAR = "v3.4/mypirates/set";
        internal const string BUY_PIRATE_AVATAR = "v3.4/mypirates/buychest";

        internal const string INCENTIVE_VIDEO_PRIZE = "v3.5/incentivized/video/claimbonus";
        internal const string INCENTIVE_VIDEO_STEAL_HINT = "v3.5/incentivized/video/getStealHint";

        internal const string GET_LEADERBOARDS_DATA = "v4.0/leaderboards/get";
        internal const string GET_POWERUPS = "v3.6/powerups/getItems";

        internal const string GET_GIFT_DATA = "v3.6/gifting/getGiftData";
        internal const string SEND_GIFT_BOX = "v3.6/gifting/sendGiftBox";
        internal const string GET_GIFTS = "v3.6/gifting/getGifts";
        internal const string CLAIM_GIFT = "v3.6/gifting/claimGift";
        internal const string SEND_FOURTH_SHIELD = "v3.6/gifting/sendFourthShield";

        internal const string GET_FRIENDS = "v4.0/friendsConnector/getFriends";
        internal const string GET_PLAYER_BY_CODE = "v4.0/friendsConnector/getPlayerByCode";
        internal const string SEND_FRIEND_REQUEST = "v4.0/friendsConnector/sendFriendRequest";
        internal const string GET_SHARE_URL = "v4.0/links/getShareURL";
        internal const string DECLINE_FRIEND_REQUEST = "v4.0/friendsConnector/DeclineFriendRequest";
        internal const string REMOVE_FRIEND = "v4.0/friendsConnector/removeFriend";
        internal const string APPROVE_FRIEND_REQUEST = "v4.0/friendsConnector/approveFriendRequest";
        internal const string GET_FRIEND_REQUESTS = "v4.0/friendsConnector/getFriendRequests";
    }
}
