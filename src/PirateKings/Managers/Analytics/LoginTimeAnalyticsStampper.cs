/*
 * Measures two pre-login durations in unscaled seconds. Callers first set a start time, and the
 * matching Stamp call stores the time elapsed since then. For example, LoadingStartTime 2.0
 * stamped at 5.5 gives 3.5.
 */
using UnityEngine;

namespace PirateKings.Managers.Analytics
{
    public static class LoginTimeAnalyticsStampper
    {
        public static float LoadingStartTime { get; set; }
        public static float LoginButtonsShowStartTime { get; set; }

        public static float TotalPreloginLoadingSecs { get; set; }
        public static float TotalPreloginButtonsShowSecs { get; set; }

        public static void StampLoadingTime()
        {
            // Time.unscaledTime ignores Time.timeScale, so pausing or slowing the game does not
            // shrink the result.
            TotalPreloginLoadingSecs = Time.unscaledTime - LoadingStartTime;
        }

        public static void StampLoginButtonShowTime()
        {
            TotalPreloginButtonsShowSecs = Time.unscaledTime - LoginButtonsShowStartTime;
        }
    }
}
