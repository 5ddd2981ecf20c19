namespace PirateKings.Framework.Helpers
{
    /// <summary>
    /// Fixed display format strings.
    /// </summary>
    public static class StringCollection
    {
        /// <summary>
        /// {0} is the formatted daily amount.
        /// </summary>
        public const string RateFormat = "{0}/day";
    }
}
