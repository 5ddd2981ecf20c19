namespace Assets.Scripts.Managers.Analytics
{
    /// <summary>
    /// The state of the send-gifts screen when it opened, as reported to analytics.
    /// </summary>
    public enum GiftSendScreenState
    {
        None,
        NoFriends,
    }
}
