/*
 * Json.NET fills the private data list from the reply through the attribute on the field. The
 * Permissions property then turns that list into typed entries on each read, building a new array
 * every time.
 */
using System;
using System.Collections.Generic;
using MideRel.Facebook.DataTypes.Permissions;
using Newtonsoft.Json;

namespace MideRel.Facebook.DataTypes.Json
{
    /// <summary>
    /// The reply of /me/permissions. Entries with a name or status the game does not know are left
    /// out.
    /// </summary>
    public class FacebookPermissionCollection
    {
        [JsonProperty("data")]
        private List<Dictionary<string, string>> _data;

        [JsonIgnore]
        public FacebookPermission[] Permissions
        {
            get
            {
                var result = new List<FacebookPermission>();
                if (_data == null)
                {
                    return result.ToArray();
                }
                foreach (var entry in _data)
                {
                    string nameString;
                    string statusString;
                    FacebookPermissionName name;
                    FacebookPermissionStatus status;
                    // An entry is kept only if it has both keys and both values parse as enum
                    // members with case-sensitive matching; for example, a status written in a
                    // different case from its member drops the entry instead of raising an error.
                    if (entry != null && entry.TryGetValue("permission", out nameString) && entry.TryGetValue("status", out statusString)
                        && Enum.TryParse(nameString, false, out name) && Enum.TryParse(statusString, false, out status))
                    {
                        result.Add(new FacebookPermission { PermissionName = name, Status = status });
                    }
                }
                return result.ToArray();
            }
        }
    }
}
