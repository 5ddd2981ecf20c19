/*
 * Filters messages by level, formats optional arguments, and routes the result to the engine
 * console by severity.
 */
using System;
using UnityEngine;

namespace MideRel.Logs
{
    /// <summary>
    /// Leveled log to the engine console. Messages below MinLogLevel are dropped; args, when
    /// given, are formatted into the message with string.Format.
    /// </summary>
    public static class JellyLog
    {
        public static LogLevelType MinLogLevel = LogLevelType.Log;

        public static void Log(string message, LogLevelType level = LogLevelType.Log, params object[] args)
        {
            // None is never printed, and the lower-bound test uses the enum's numeric order.
            if (level == LogLevelType.None || level < MinLogLevel)
            {
                return;
            }
            if (args != null && args.Length > 0)
            {
                try
                {
                    message = string.Format(message, args);
                }
                catch (FormatException)
                {
                    // A pattern that does not match its arguments still logs: "{0} of {1}" with
                    // the single argument 3 throws FormatException and prints "{0} of {1} 3".
                    message = message + " " + string.Join(", ", args);
                }
            }
            switch (level)
            {
                case LogLevelType.Warn:
                    // Warnings go to the plain log with a prefix rather than to Debug.LogWarning.
                    Debug.Log("Warning: " + message);
                    break;
                case LogLevelType.Error:
                case LogLevelType.Exception:
                    Debug.LogError(message);
                    break;
                default:
                    Debug.Log(message);
                    break;
            }
        }
    }
}
