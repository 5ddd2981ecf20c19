/// <summary>
/// Names of the login dynamic parameters the client reads.
/// </summary>
public static class DynamicParameterStrings
{
    /// <summary>
    /// Each value equals its constant's name; the string, not the constant, is the key that is
    /// read.
    /// </summary>
    public const string IS_MIXPANEL_ENABLED = "IS_MIXPANEL_ENABLED";
    public const string SQS_TRACKING_URL = "SQS_TRACKING_URL";
    public const string OFFERS_MIN_SPINS_AMOUNT = "OFFERS_MIN_SPINS_AMOUNT";
    public const string DECAL_BUNDLE_NAME = "DECAL_BUNDLE_NAME";
    public const string DECAL_BUNDLE_VERSION = "DECAL_BUNDLE_VERSION";
    public const string IS_COMPLETED_ISLANDS_ENABLED = "IS_COMPLETED_ISLANDS_ENABLED";
    public const string SPINS_TO_CLOSE_MAP_NAV_BTN = "SPINS_TO_CLOSE_MAP_NAV_BTN";
}
