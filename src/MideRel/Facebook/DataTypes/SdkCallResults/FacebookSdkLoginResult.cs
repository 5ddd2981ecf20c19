/*
 * Wraps a Facebook login outcome. It holds the access token, the granted permission scope and the
 * list of declined permissions. It can be built from a live SDK login result, from a stored access
 * token plus permission name arrays, or empty. Validity depends only on whether an access token is
 * present. Declined permissions come either from parsing the raw result JSON or from the given
 * name array.
 */
using System.Collections.Generic;
using Facebook.Unity;
using MideRel.Facebook.DataTypes.Json;
using MideRel.Facebook.DataTypes.Permissions;

namespace MideRel.Facebook.DataTypes.SdkCallResults {
    public class FacebookSdkLoginResult : FacebookSdkResult {
        private const string DECLINED_PERMISIONS_KEY = @"declined_permissions";
        private const char DECLINED_PERMISSIONS_DEVIDER = ',';

        private readonly ILoginResult _loginResult;

        /// <summary>
        /// The base constructor runs first, so RawResult already reflects loginResult when
        /// CreateDeclinedPermissions(this) parses it. A null loginResult leaves AccessToken null,
        /// which makes the result invalid and cancelled.
        /// </summary>
        public FacebookSdkLoginResult(ILoginResult loginResult) : base(loginResult) {
            _loginResult = loginResult;
            if (_loginResult != null) AccessToken = _loginResult.AccessToken;
            DeclinedPermissions = CreateDeclinedPermissions(this);
            GrantedPermissions = FacebookGrantedPermissionScope.FromFacebookLoginResult(this);
        }

        /// <summary>
        /// Restores a login from a token alone, with no granted or declined permissions.
        /// </summary>
        public FacebookSdkLoginResult(AccessToken accessToken) : this(accessToken, new string[0], new string[0]) { }

        /// <summary>
        /// Passes null to the base, so Error and RawResult are empty, and Canceled relies on the
        /// rebuilt login result instead. Permissions come only from the two arrays.
        /// </summary>
        public FacebookSdkLoginResult(AccessToken accessToken, string[] grantedPermissions, string[] declinedPermissions) : base(null) {
            _loginResult = BuildLoginResultFromAccessToken(accessToken);
            if (_loginResult != null) AccessToken = _loginResult.AccessToken;
            DeclinedPermissions = CreateDeclinedPermissions(declinedPermissions);
            GrantedPermissions = FacebookGrantedPermissionScope.FromFacebookPermissionsArray(grantedPermissions);
        }

        /// <summary>
        /// An empty, invalid result. Because the base result is null, RawResult is empty and the
        /// declined list ends up empty.
        /// </summary>
        public FacebookSdkLoginResult() : base(null) {
            AccessToken = null;
            DeclinedPermissions = CreateDeclinedPermissions(this);
            GrantedPermissions = FacebookGrantedPermissionScope.FromFacebookLoginResult(this);
        }

        public ILoginResult LoginResult { get { return _loginResult; } }
        public AccessToken AccessToken { get; private set; }
        public string AccessTokenString { get { return AccessToken == null ? string.Empty : AccessToken.TokenString; } }
        public FacebookGrantedPermissionScope GrantedPermissions { get; private set; }
        public IList<FacebookPermission> DeclinedPermissions { get; private set; }
        public bool HasDeclinedPermissions { get { return DeclinedPermissions != null && DeclinedPermissions.Count > 0; } }

        /// <summary>
        /// Linear scan by enum value. It gives false when nothing was declined.
        /// </summary>
        public bool HasDeclinedPermission(FacebookPermissionName permission) {
            if (DeclinedPermissions == null || DeclinedPermissions.Count == 0) return false;
            foreach (var declinedPermission in DeclinedPermissions) {
                if (declinedPermission.PermissionName == permission) return true;
            }
            return false;
        }

        /// <summary>
        /// Error text from the SDK does not affect validity here; only the presence of a token
        /// does.
        /// </summary>
        public override bool IsValid { get { return AccessToken != null; } }
        public override bool Canceled { get { return _loginResult == null || _loginResult.Cancelled; } }

        // ReSharper disable once UnusedMember.Local
        private void AddAdditionalPermissionsToGranted(string[] grantedPermissions) {
            foreach (var grantedPermissionString in grantedPermissions) {
                var permissionEnum = FacebookPermissions.PermissionStringNamesToEnum[grantedPermissionString];
                var actionEnum = FacebookPermissions.GetActionForPermission(permissionEnum);
                if (!GrantedPermissions.IsPermissionGranted(permissionEnum)) {
                    var granted = new FacebookGrantedPermission(permissionEnum, actionEnum);
                    GrantedPermissions.AddGrantedPermission(granted);
                }
            }
        }

        /// <summary>
        /// Expects RawResult to be a JSON object whose declined_permissions entry is a
        /// comma-separated string. Each early return gives an empty list: no raw result, JSON that
        /// is not an object, a missing key, or a value that is empty or not a string.
        /// </summary>
        private IList<FacebookPermission> CreateDeclinedPermissions(FacebookSdkLoginResult loginResult) {
            var declinedPermissions = new List<FacebookPermission>();
            if (loginResult == null || string.IsNullOrEmpty(loginResult.RawResult)) return declinedPermissions;
            string loginResultString = loginResult.RawResult;
            var jsonDictionary = (IDictionary<string, object>)PirateKings.Json.Json.Deserialize(loginResultString);
            if (jsonDictionary == null) return declinedPermissions;
            object declinedPermissionsString;
            if (!jsonDictionary.TryGetValue(DECLINED_PERMISIONS_KEY, out declinedPermissionsString)) return declinedPermissions;
            var declinedPermissionsStringValue = declinedPermissionsString as string;
            if (string.IsNullOrEmpty(declinedPermissionsStringValue)) return declinedPermissions;
            // Example: "publish_pages,publish_actions" becomes two entries with status declined. A
            // name that is not an enum member, or one with surrounding spaces, throws
            // KeyNotFoundException from the dictionary lookup.
            string[] permissionsAsList = declinedPermissionsStringValue.Split(new[]{DECLINED_PERMISSIONS_DEVIDER});
            foreach (var permissionString in permissionsAsList) {
                var permission = FacebookPermissions.PermissionStringNamesToEnum[permissionString];
                var facebookPermission = new FacebookPermission {PermissionName = permission, Status = FacebookPermissionStatus.declined};
                declinedPermissions.Add(facebookPermission);
            }
            return declinedPermissions;
        }

        /// <summary>
        /// Same conversion as the JSON overload, minus the parsing. Unknown names throw
        /// KeyNotFoundException in the same way.
        /// </summary>
        private IList<FacebookPermission> CreateDeclinedPermissions(string[] declinedPermissions) {
            var result = new List<FacebookPermission>();
            foreach (var declinedPermissionString in declinedPermissions) {
                var declinedPermissionEnum = FacebookPermissions.PermissionStringNamesToEnum[declinedPermissionString];
                var declinedFacebookPermission = new FacebookPermission {PermissionName = declinedPermissionEnum, Status = FacebookPermissionStatus.declined};
                result.Add(declinedFacebookPermission);
            }
            return result;
        }

        /// <summary>
        /// Serializes the token to JSON and wraps the resulting dictionary in an SDK LoginResult,
        /// as if it had come from a real login. The constructor then reads AccessToken back from
        /// this object.
        /// </summary>
        private LoginResult BuildLoginResultFromAccessToken(AccessToken accessToken) {
            var jsonDictionary = (IDictionary<string, object>)PirateKings.Json.Json.Deserialize(accessToken.ToJson());
            var loginResultToPopulate = new LoginResult(new ResultContainer(jsonDictionary));
            return loginResultToPopulate;
        }
    }
}
