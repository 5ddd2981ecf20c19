/*
 * Lists the actions a promotional popup's button can take, from none or closing, through stores
 * and social actions, to game screens.
 */
namespace Assets.Scripts.Web_Service.ServerObjects
{
    /// <summary>
    /// What the action button of a promotional popup does.
    /// </summary>
    public enum PromotionalPopupType
    {
        /// <summary>
        /// Values number from 0 in this order, so inserting or reordering members shifts them.
        /// </summary>
        NoButton,
        ClosePopup,
        InAppPurchase,
        SpinStore,
        CashStore,
        AppStore,
        Redirect,
        Like,
        FacebookConnect,
        FacebookFriendsPermission,
        Invite,
        InviteMaties,
        MyMaties,
        Daily,
        Island,
        IslandShop,
        OpenMap,
        OpenMyPirates,
        Profile,
        Settings,
        Share,
        RewardedVideo,
        Gifts,
        Powerups,
    }
}
