using MideRel.Facebook.DataTypes.Permissions;
using Newtonsoft.Json;

namespace MideRel.Facebook.DataTypes.Json
{
    /// <summary>
    /// One entry of /me/permissions: {"permission": "email", "status": "granted"}.
    /// </summary>
    public class FacebookPermission
    {
        [JsonProperty("permission")]
        public FacebookPermissionName PermissionName { get; set; }

        [JsonProperty("status")]
        public FacebookPermissionStatus Status { get; set; }
    }
}
