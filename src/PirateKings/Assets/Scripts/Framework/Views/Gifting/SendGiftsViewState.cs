namespace PirateKings.Assets.Scripts.Framework.Views.Gifting
{
    /// <summary>
    /// The step the send-gifts panel is at.
    /// </summary>
    public enum SendGiftsViewState
    {
        GiftSelection,
        FriendSelection,
        GiftsSent,
        NoFriends,
    }
}
