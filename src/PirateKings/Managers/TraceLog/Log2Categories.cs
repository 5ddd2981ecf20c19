using MideRel;

namespace PirateKings.Managers.TraceLog
{
    /// <summary>
    /// Trace log categories the game writes to.
    /// </summary>
    public static class Log2Categories
    {
        public const string Main = TraceLogCategoryNames.Main;
    }
}
