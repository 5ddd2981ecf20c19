/*
 * Turns a JSON string into plain .NET values. Deserialize parses it with Newtonsoft's JToken, and
 * ToPlain walks the token tree recursively, rebuilding each object as a Dictionary<string, object>
 * and each array as a List<object>. Null, empty or malformed input yields null, and so does a JSON
 * null literal, so callers cannot tell these cases apart.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PirateKings.Json
{
    /// <summary>
    /// Loose JSON: objects read as IDictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, numbers as long
    /// or double.
    /// </summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                return ToPlain(JToken.Parse(json));
            }
            catch (JsonException)
            {
                // Only Newtonsoft parse errors are caught here; any other exception still
                // propagates to the caller.
                return null;
            }
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (var property in ((JObject)token).Properties())
                    {
                        dictionary[property.Name] = ToPlain(property.Value);
                    }
                    return dictionary;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (var item in (JArray)token)
                    {
                        list.Add(ToPlain(item));
                    }
                    return list;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    // Leaf tokens return their JValue's underlying value, so 3 becomes a long 3,
                    // 1.5 a double and true a bool.
                    return ((JValue)token).Value;
            }
        }
    }
}
