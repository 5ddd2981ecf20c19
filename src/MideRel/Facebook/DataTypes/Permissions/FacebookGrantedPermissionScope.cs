/*
 * Builds the set of granted permissions from a login's raw JSON. The reply is first read into name
 * strings. Each name is then trimmed, parsed to the permission enum and stored with the action
 * that FacebookPermissions gives for it. The list holds each name at most once, and lookups are a
 * linear scan.
 */
using System;
using System.Collections.Generic;
using MideRel.Facebook.DataTypes.SdkCallResults;
using Newtonsoft.Json.Linq;

namespace MideRel.Facebook.DataTypes.Permissions
{
    /// <summary>
    /// The set of granted permissions of a login. Names the game does not know are ignored.
    /// </summary>
    public class FacebookGrantedPermissionScope
    {
        private const string PERMISSIONS_KEY = "permissions";
        private const string GRANTED_PERMISSIONS_KEY = "granted_permissions";

        private readonly List<FacebookGrantedPermission> _permissions = new List<FacebookGrantedPermission>();

        public bool IsPermissionGranted(FacebookPermissionName permission)
        {
            foreach (var granted in _permissions)
            {
                if (granted.Name == permission)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddGrantedPermission(FacebookGrantedPermission permission)
        {
            // Null entries and names already present are skipped, so the first entry added for a
            // name stays.
            if (permission != null && !IsPermissionGranted(permission.Name))
            {
                _permissions.Add(permission);
            }
        }

        public static FacebookGrantedPermissionScope FromFacebookPermissionsArray(string[] permissions)
        {
            var scope = new FacebookGrantedPermissionScope();
            if (permissions == null)
            {
                return scope;
            }
            foreach (var permissionString in permissions)
            {
                FacebookPermissionName name;
                // Parsing is case-sensitive after the trim, so a name with a leading space from a
                // comma split still matches, while null or unknown strings are dropped.
                if (permissionString != null && Enum.TryParse(permissionString.Trim(), false, out name))
                {
                    scope.AddGrantedPermission(new FacebookGrantedPermission(name, FacebookPermissions.GetActionForPermission(name)));
                }
            }
            return scope;
        }

        /// <summary>
        /// Reads the granted names from the login's raw result: "permissions" (or
        /// "granted_permissions") as a comma separated string or as an array.
        /// </summary>
        public static FacebookGrantedPermissionScope FromFacebookLoginResult(FacebookSdkLoginResult loginResult)
        {
            if (loginResult == null || string.IsNullOrEmpty(loginResult.RawResult))
            {
                return new FacebookGrantedPermissionScope();
            }
            var names = new List<string>();
            try
            {
                var json = JObject.Parse(loginResult.RawResult);
                // The first key wins whenever it is present, even if it holds JSON null; the
                // second key is read only when the first is absent.
                var token = json[PERMISSIONS_KEY] ?? json[GRANTED_PERMISSIONS_KEY];
                if (token is JArray)
                {
                    foreach (var item in token)
                    {
                        // Each item's text is used as it is, so a non-string item yields JSON text
                        // that later fails to parse and is skipped.
                        names.Add(item.ToString());
                    }
                }
                else if (token != null && token.Type == JTokenType.String)
                {
                    // For example "a, b" splits into "a" and " b"; the trim in
                    // FromFacebookPermissionsArray removes the space.
                    names.AddRange(token.ToString().Split(','));
                }
            }
            catch (Exception e)
            {
                // Malformed JSON is logged as a warning instead of being thrown, and because
                // parsing comes first, the result is then an empty scope.
                Debugger.Log("[FacebookGrantedPermissionScope] unreadable login result: " + e.Message, Debugger.LogLevelType.Warn);
            }
            return FromFacebookPermissionsArray(names.ToArray());
        }
    }
}
