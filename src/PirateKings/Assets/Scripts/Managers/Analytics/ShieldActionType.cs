namespace PirateKings.Assets.Scripts.Managers.Analytics
{
    /// <summary>
    /// How the shield screen was left, as reported to analytics.
    /// </summary>
    public enum ShieldActionType
    {
        Sent,
        Closed,
    }
}
