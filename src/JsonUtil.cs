using System;
using System.Collections;
using Newtonsoft.Json;

/// <summary>
/// JSON (de)serialization of the game's data objects with Newtonsoft.Json.
/// </summary>
public static class JsonUtil
{
    /// <summary>
    /// Throws on malformed JSON; callers catch.
    /// </summary>
    public static T Deserialize<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }

    public static string Serialize(object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }

    /// <summary>
    /// Coroutine form: parses the text and hands the result to callback; text that cannot be
    /// parsed hands over the default value (null for classes) after logging the error.
    /// </summary>
    public static IEnumerator LoadJsonData<T>(string json, Action<T> callback)
    {
        T data = default(T);
        try
        {
            data = Deserialize<T>(json);
        }
        catch (Exception e)
        {
            Debugger.Log("Failed parsing JSON as " + typeof(T).Name + ": " + e.Message, Debugger.LogLevelType.Error);
        }
        if (callback != null)
        {
            callback(data);
        }
        yield break;
    }
}
