/*
 * Player request carrying referral, deep link, sub-publisher and platform strings beside the base
 * credentials.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class SetReferralRequest : BasePlayerRequest
    {
        public string DeepLink;

        public string Platform;
        public string Referral;

        public string SubPublisher;

        /// <summary>
        /// Argument order is referral, deepLink, subPublisher, platform; swapping two still
        /// compiles, since all four are strings.
        /// </summary>
        public SetReferralRequest(string secretKey, string sessionToken, string businessToken, string referral,
            string deepLink, string subPublisher, string platform)
            : base(secretKey, sessionToken, businessToken)
        {
            Referral = referral;
            Platform = platform;
            DeepLink = deepLink;
            SubPublisher = subPublisher;
        }
    }
}
