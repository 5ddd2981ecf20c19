/// <summary>
/// The game's console logger: messages at or above the level chosen by InitLogger go to the
/// engine console, the others are dropped.
/// </summary>
public static class Debugger
{
    public enum LogType
    {
        None,
        Console
    }

    public enum LogLevelType
    {
        Log,
        Warn,
        Error
    }

    private static LogType _logType = LogType.Console;
    private static LogLevelType _minLogLevel = LogLevelType.Log;

    public static void InitLogger(LogType logType, LogLevelType minLogLevel)
    {
        _logType = logType;
        _minLogLevel = minLogLevel;
    }

    public static void Log(string message, LogLevelType level = LogLevelType.Log, UnityEngine.Object context = null)
    {
        if (_logType == LogType.None || level < _minLogLevel)
        {
            return;
        }
        switch (level)
        {
            case LogLevelType.Warn:
                UnityEngine.Debug.Log("Warning: " + message);
                break;
            case LogLevelType.Error:
                UnityEngine.Debug.LogError(message);
                break;
            default:
                UnityEngine.Debug.Log(message);
                break;
        }
    }
}
