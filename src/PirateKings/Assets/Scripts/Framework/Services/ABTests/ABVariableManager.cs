using Assets.Scripts.Web_Service.ServerObjects;

namespace PirateKings.Assets.Scripts.Framework.Services.ABTests
{
    /// <summary>
    /// Reads A/B-tested client data out of the login response.
    /// </summary>
    public static class ABVariableManager
    {
        /// <summary>The promotional nav icon's data, or null without a login response.</summary>
        public static NavigationIconData GetPromotionalIconDataFromLoginResponse(LoginResponse loginResponse)
        {
            return loginResponse == null ? null : loginResponse.PromotionalIconData;
        }
    }
}
