/*
 * Player request carrying the push setting as a string, not a bool; the constructor stores the
 * text exactly as passed.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class SetPushRequest : BasePlayerRequest
    {
        public string IsEnabled;

        public SetPushRequest(string secretKey, string sessionToken, string businessToken, string isEnabled)
            : base(secretKey, sessionToken, businessToken)
        {
            IsEnabled = isEnabled;
        }
    }
}
