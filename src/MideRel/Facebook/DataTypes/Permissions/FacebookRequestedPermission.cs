/*
 * Holds one permission the app asks for: its enum name, whether it is critical, and whether it
 * reads or publishes. The values are fixed by the constructor, and each *String property renders
 * the matching enum through Enum.GetName.
 */
using System;

namespace MideRel.Facebook.DataTypes.Permissions {
    public class FacebookRequestedPermission {
        public FacebookRequestedPermission(FacebookPermissionName type, FacebookPermissionPriority priorityType, FacebookPermissionAction actionType) {
            Name = type;
            Priority = priorityType;
            Action = actionType;
        }

        public FacebookPermissionName Name { get; private set; }
        /// <summary>
        /// Enum.GetName returns null when the stored value is not a defined member of the enum.
        /// </summary>
        public string NameString { get { return Enum.GetName(typeof(FacebookPermissionName), Name); } }
        public FacebookPermissionPriority Priority { get; private set; }
        public string PriorityString { get { return Enum.GetName(typeof(FacebookPermissionPriority), Priority); } }
        public FacebookPermissionAction Action { get; private set; }
        public string ActionString { get { return Enum.GetName(typeof(FacebookPermissionAction), Action); } }
    }
}
