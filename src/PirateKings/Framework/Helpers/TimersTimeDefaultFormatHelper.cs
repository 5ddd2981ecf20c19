/*
 * Formats a duration in seconds as short timer text, choosing units by size.
 */
using System;

namespace PirateKings.Framework.Helpers
{
    public static class TimersTimeDefaultFormatHelper
    {
        public static string GetFormatedTime(int durationInSeconds)
        {
            string formattedTime = string.Empty;
            TimeSpan timeSpan = TimeSpan.FromSeconds(durationInSeconds);
            double totalHours = Math.Floor(timeSpan.TotalHours);

            // Above 72 hours, example: 300000 s gives "3d 11h".
            if (totalHours > 72)
            {
                formattedTime = string.Format("{0}d {1}h", timeSpan.Days, timeSpan.Hours);
            }
            else if (totalHours < 1 && timeSpan.Minutes >= 1)
            {
                formattedTime = string.Format("{0}m {1}s", timeSpan.Minutes, timeSpan.Seconds);
            }
            else if (totalHours < 1 && timeSpan.Minutes < 1)
            {
                formattedTime = string.Format("{0}s", timeSpan.Seconds);
            }
            else if (totalHours <= 72)
            {
                formattedTime = string.Format("{0}h {1}m", Math.Floor(timeSpan.TotalHours), timeSpan.Minutes);
            }

            return formattedTime;
        }
    }
}
