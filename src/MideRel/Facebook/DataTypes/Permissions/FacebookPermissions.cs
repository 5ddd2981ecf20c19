/*
 * Builds lookup tables between the FacebookPermissionName enum, its member names and a
 * read-or-publish action, so other code can turn permission names into enum values and back. The
 * static constructor fills all three tables once, before any member of the class is first used.
 * GetActionForPermission and ConvertPermissionListToPermissionsStringList read the tables and
 * never change them.
 */
using System;
using System.Collections.Generic;
using MideRel.Facebook.DataTypes.Json;

namespace MideRel.Facebook.DataTypes.Permissions {
    public static class FacebookPermissions {
        /// <summary>
        /// Each table is built from its own factory method, and none reads another, so their order
        /// here does not matter.
        /// </summary>
        static FacebookPermissions() {
            PublishPermissionToAction = GetPublishPermissionToAction();
            PermissionStringNamesToEnum = GetPermissionStringNameToEnum();
            PermissionNameToPermissionNameString = GetPermissionNameToPermissionNameString();
        }
        public static IDictionary<FacebookPermissionName, FacebookPermissionAction> PublishPermissionToAction { get; private set; }
        public static IDictionary<string, FacebookPermissionName> PermissionStringNamesToEnum { get; private set; }
        public static IDictionary<FacebookPermissionName, string> PermissionNameToPermissionNameString { get; private set; }

        /// <summary>
        /// Only the keys of PublishPermissionToAction are checked, never its values, so a
        /// permission counts as Publish just when it is listed there. Every other enum value,
        /// including any added later, falls back to Read.
        /// </summary>
        public static FacebookPermissionAction GetActionForPermission(FacebookPermissionName permission) {
            if (PublishPermissionToAction.ContainsKey(permission))
                return FacebookPermissionAction.Publish;
            return FacebookPermissionAction.Read;
        }

        /// <summary>
        /// Returns one name per input permission, in the same order. An empty input gives an empty
        /// list.
        /// </summary>
        public static IEnumerable<string> ConvertPermissionListToPermissionsStringList(IEnumerable<FacebookPermission> permissions) {
            var result = new List<string>();
            foreach (var permission in permissions) {
                var permissionAsString = PermissionNameToPermissionNameString[permission.PermissionName];
                result.Add(permissionAsString);
            }
            return result;
        }

        /// <summary>
        /// Maps each enum member name to its value, for example "publish_pages" to
        /// FacebookPermissionName.publish_pages. Lookups are case-sensitive because the dictionary
        /// uses the default string comparer.
        /// </summary>
        private static IDictionary<string, FacebookPermissionName> GetPermissionStringNameToEnum() {
            var result = new Dictionary<string, FacebookPermissionName>();
            string[] stringEnums = Enum.GetNames(typeof(FacebookPermissionName));
            foreach (string stringEnum in stringEnums) {
                var enumEntry = (FacebookPermissionName)Enum.Parse(typeof(FacebookPermissionName), stringEnum);
                result.Add(stringEnum, enumEntry);
            }
            return result;
        }

        /// <summary>
        /// The reverse map. Add throws on a duplicate key, so this, and with it the static
        /// constructor, would fail if two enum names shared one value.
        /// </summary>
        private static IDictionary<FacebookPermissionName, string> GetPermissionNameToPermissionNameString() {
            var result = new Dictionary<FacebookPermissionName, string>();
            string[] stringEnums = Enum.GetNames(typeof(FacebookPermissionName));
            foreach (string stringEnum in stringEnums) {
                var enumEntry = (FacebookPermissionName)Enum.Parse(typeof(FacebookPermissionName), stringEnum);
                result.Add(enumEntry, stringEnum);
            }
            return result;
        }

        /// <summary>
        /// Only publish_pages and publish_actions are listed, which makes them the only permissions
        /// GetActionForPermission reports as Publish.
        /// </summary>
        private static IDictionary<FacebookPermissionName, FacebookPermissionAction> GetPublishPermissionToAction() {
            var result = new Dictionary<FacebookPermissionName, FacebookPermissionAction>() {
                {FacebookPermissionName.publish_pages, FacebookPermissionAction.Publish},
                {FacebookPermissionName.publish_actions, FacebookPermissionAction.Publish}
            };
            return result;
        }
    }
}
