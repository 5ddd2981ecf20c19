using MideRel;

namespace PirateKings
{
    /// <summary>
    /// Marks the start of the player's session in the trace log, once the login has set the
    /// player's key (shown masked, the last four characters only).
    /// </summary>
    public static class PirateKingsTraceLogHelper
    {
        public static void Initialize()
        {
            var response = LoginResponseContainer.LoginResponse;
            var key = response != null ? response.Key : null;
            var masked = string.IsNullOrEmpty(key) || key.Length <= 4 ? "****" : "****" + key.Substring(key.Length - 4);
            JellyServiceLocator.TraceLogManager.WriteEntry("Session started for player " + masked, TraceLogCategoryNames.Main);
        }
    }
}
