namespace Assets.Scripts.Managers.Analytics
{
    /// <summary>
    /// Which button shared the player's friend code, as reported to analytics.
    /// </summary>
    public enum ShareMyCodeButtonType
    {
        Share,
        Copy,
    }
}
