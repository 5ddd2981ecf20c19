namespace MideRel.Logs
{
    /// <summary>
    /// Severity of a JellyLog message, lowest first. As a minimum level, None silences everything.
    /// </summary>
    public enum LogLevelType
    {
        Trace,
        Log,
        Warn,
        Error,
        Exception,
        None
    }
}
