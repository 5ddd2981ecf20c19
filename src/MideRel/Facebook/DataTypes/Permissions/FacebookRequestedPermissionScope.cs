/*
 * Holds a set of requested permissions and answers queries that filter them by action (read or
 * publish) and priority (critical or optional). Each result comes back as a list, a string array
 * or a comma-joined string. The filtering methods all go through GetPermissionScope, and the
 * string forms use the enum member name of each permission. A scope can also be rebuilt from a
 * comma-separated string by matching its names against a given set of available permissions.
 */
using System;
using System.Collections.Generic;

namespace MideRel.Facebook.DataTypes.Permissions {
    public class FacebookRequestedPermissionScope {
        /// <summary>
        /// The array passed to the constructor is stored as is, not copied. Every query reads it in
        /// its stored order.
        /// </summary>
        public readonly FacebookRequestedPermission[] Permissions;

        public FacebookRequestedPermissionScope(FacebookRequestedPermission[] permissions) {
            Permissions = permissions;
        }

        /// <summary>
        /// Splits on commas without trimming, so " email" with a leading space matches nothing.
        /// Names are compared exactly against Name.ToString(), and unknown names are dropped
        /// silently. Output order follows the string, and a name repeated in the string, or listed
        /// twice in availablePermissions, is added each time. Example: "publish_pages,foo" against
        /// a set that contains publish_pages gives a scope holding just that one entry.
        /// </summary>
        public static FacebookRequestedPermissionScope DeserializeFromCommaSeparatedString(string serializedScopeString, FacebookRequestedPermission[] availablePermissions) {
            var permissions = new List<FacebookRequestedPermission>();
            string[] split = serializedScopeString.Split(new[]{','});
            foreach (var permissionString in split) {
                foreach (var availablePermission in availablePermissions) {
                    if (availablePermission.Name.ToString() == permissionString) {
                        permissions.Add(availablePermission);
                    }
                }
            }
            return new FacebookRequestedPermissionScope(permissions.ToArray());
        }

        public List<FacebookRequestedPermission> GetAllCriticalPermissions() {
            var criticalPermissions = new List<FacebookRequestedPermission>();
            foreach (var requestedPermission in Permissions) {
                if (requestedPermission.Priority == FacebookPermissionPriority.Critical) {
                    criticalPermissions.Add(requestedPermission);
                }
            }
            return criticalPermissions;
        }

        public List<FacebookRequestedPermission> GetReadPermissionScope() {
            return GetPermissionScope(FacebookPermissionAction.Read, true);
        }

        public List<FacebookRequestedPermission> GetCriticalReadPermissionScope() {
            return GetPermissionScope(FacebookPermissionAction.Read, false);
        }

        public List<FacebookRequestedPermission> GetPublishPermissionScope() {
            return GetPermissionScope(FacebookPermissionAction.Publish, true);
        }

        /// <summary>
        /// Keeps a permission when its action matches and it is either critical or includeOptional
        /// is true. Example: for the scope [A read/critical, B read/optional, C publish/critical],
        /// (Read, true) gives A and B, and (Read, false) gives only A.
        /// </summary>
        private List<FacebookRequestedPermission> GetPermissionScope(FacebookPermissionAction actionType, bool includeOptional) {
            var result = new List<FacebookRequestedPermission>();
            foreach (FacebookRequestedPermission permission in Permissions) {
                if (permission.Action == actionType && (includeOptional || permission.Priority == FacebookPermissionPriority.Critical)) {
                    result.Add(permission);
                }
            }
            return result;
        }

        public string[] GetReadPermissionScopeAsStringArray(bool includeOptional) {
            return GetPermissionScopeAsStringArray(FacebookPermissionAction.Read, includeOptional);
        }

        public string[] GetCriticalReadPermissionScopeAsStringArray() {
            var criticalReadPermissions = GetCriticalReadPermissionScope();
            var result = new string[criticalReadPermissions.Count];
            for (int i = 0; i < criticalReadPermissions.Count; ++i) {
                result[i] = criticalReadPermissions[i].Name.ToString();
            }
            return result;
        }

        /// <summary>
        /// Passes includeOptional as false, so this array holds only critical publish permissions,
        /// while GetPublishPermissionScope also returns the optional ones.
        /// </summary>
        public string[] GetPublishPermissionScopeAsStringArray() {
            return GetPermissionScopeAsStringArray(FacebookPermissionAction.Publish, false);
        }

        /// <summary>
        /// Ignores both action and priority, and names every permission in stored order.
        /// </summary>
        public string[] GetPermissionScopeAsStringArray() {
            var result = new string[Permissions.Length];
            for (int i = 0; i < Permissions.Length; ++i) {
                result[i] = Permissions[i].Name.ToString();
            }
            return result;
        }

        private string[] GetPermissionScopeAsStringArray(FacebookPermissionAction actionType, bool includeOptional) {
            var permissionScope = GetPermissionScope(actionType, includeOptional);
            var result = new string[permissionScope.Count];
            for (int i = 0; i < permissionScope.Count; ++i) {
                result[i] = permissionScope[i].Name.ToString();
            }
            return result;
        }

        /// <summary>
        /// The string forms of read and publish scope both go through includeOptional false, so
        /// only critical permissions appear. With the example scope, GetReadPermissionScopeAsString
        /// gives "A".
        /// </summary>
        public string GetReadPermissionScopeAsString() {
            return GetFullPermissionScopeAsString(FacebookPermissionAction.Read);
        }

        public string GetPublishPermissionScopeAsString() {
            return GetFullPermissionScopeAsString(FacebookPermissionAction.Publish);
        }

        private string GetFullPermissionScopeAsString(FacebookPermissionAction actionType) {
            return string.Join(",", GetPermissionScopeAsStringArray(actionType, false));
        }

        /// <summary>
        /// Joins every permission regardless of action or priority. With the example scope it gives
        /// "A,B,C". An empty scope gives "".
        /// </summary>
        public string GetFullPermissionScopeAsString() {
            return string.Join(",", GetPermissionScopeAsStringArray());
        }
    }
}
