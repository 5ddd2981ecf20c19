/*
 * Login payload that does not derive from BasePlayerRequest, so it has no session fields and
 * carries device, social, version, language and token data itself. The full constructor fills each
 * field from its arguments except OS, which it reads from the running device. ToString builds a
 * multi-line dump for logging that masks both tokens and lists friend ids only when there are any.
 */
using System.Text;
using UnityEngine;
using MideRel.Extensions;

namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class LoginRequest
    {
        /// <summary>
        /// Platform values are 0, 1 and 2, while Unknown is 100, so default(PlatformType) is
        /// IPhonePlayer, not Unknown.
        /// </summary>
        public enum PlatformType : byte
        {
            Unknown = 100,
            IPhonePlayer =  0,
            Android =       1,
			Facebook = 2,
        }

        public string DeviceToken;
        public string Email;

        /// <summary>
        ///     Facebook player ID
        /// </summary>
        public string FBID;

        public string FBName;

        /// <summary>
        ///     Facebook player friends IDs
        /// </summary>
        public string[] FriendFBIDs;

        /// <summary>
        ///     Google play player id
        /// </summary>
        public string GCID;

        /// <summary>
        ///     Client's game version
        /// </summary>
        public int GameVersion;

        public PlatformType Platform;

        /// <summary>
        ///     Identifier for Phone
        /// </summary>
        public string UDID;

        /// <summary>
        ///     token to the businesss back-end
        /// </summary>
        public string BusinessToken;

        public string AccessToken;
        public string Language;
    	public string OS;

        /// <summary>
        /// Leaves every field at its default, so Platform reads as IPhonePlayer (value 0) and OS
        /// stays null.
        /// </summary>
        public LoginRequest()
        {
        }

        public LoginRequest(string udid, string gcid, string fbid, string deviceToken, string fbName, int gameVersion,
            PlatformType platform, string[] friendFbiDs, string email, string language, string businessToken, string accessToken)
        {
            UDID = udid;
            GCID = gcid;
            FBID = fbid;
            DeviceToken = deviceToken;
            FBName = fbName;
            GameVersion = gameVersion;
            Platform = platform;
            FriendFBIDs = friendFbiDs;
            Email = email;
            BusinessToken = businessToken;
            AccessToken = accessToken;
            Language = language;
            // OS is the only field not taken from an argument; it is read from the device once, at
            // construction.
            OS = SystemInfo.operatingSystem;
        }

        /// <summary>
        /// Language and OS are not part of this dump.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb=new StringBuilder();
            sb.AppendLine("[LoginRequest]");
            sb.AppendLine("UDID: " + UDID);
            sb.AppendLine("GCID: " + GCID);
            sb.AppendLine("FBID: " + FBID);
            sb.AppendLine("DeviceToken: " + DeviceToken);
            sb.AppendLine("FBName: " + FBName);
            sb.AppendLine("GameVersion: " + GameVersion);
            sb.AppendLine("Platform: " + Platform);
            sb.AppendLine("Email: " + Email);
            // A set token prints as three asterisks and a null or empty one as nothing, so logs
            // show presence without the value.
            sb.AppendLine("BusinessToken: " + (string.IsNullOrEmpty(BusinessToken) ? string.Empty : "***"));
            sb.AppendLine("AccessToken: " + (string.IsNullOrEmpty(AccessToken) ? string.Empty : "***"));

            // The friend section, header included, is written only when the extension reports the
            // array non-empty.
            if(!FriendFBIDs.IsNullOrEmpty())
            {
                sb.AppendLine("[FriendFBIDs]");
                foreach(var id in FriendFBIDs)
                {
                    sb.AppendLine(id);
                }
            }

            return sb.ToString();

        }
    }
}
