namespace MideRel
{
    /// <summary>
    /// Category names of the trace log.
    /// </summary>
    public static class TraceLogCategoryNames
    {
        public const string Main = "Main";
    }
}
