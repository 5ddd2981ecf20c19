/*
 * Reason codes that the failure callbacks of the Facebook interfaces in this namespace receive.
 */
namespace MideRel.Facebook
{
    /// <summary>
    /// Why a call through the Facebook layer failed.
    /// </summary>
    public enum FacebookSdkCallFailReason
    {
        /// <summary>
        /// As the first member it is the enum's default value, zero, which is what an unset reason
        /// field reads as.
        /// </summary>
        None,
        SdkIsNotInitialized,
        AlreadyInProcessOfInit,
        AlreadyInProcessOfLogin,
        AccessTokenIsEmpty,
        QueryIsEmpty,
        RequestIsEmpty,
        ApiCallException,
        ResponseIsInvalid,
        ErrorParsingFacebookResponse,
        LoginCanceled,
        LoginResultIsInvalid,
        CriticalPermissionNotGranted,
        FriendsPermissionAlreadyGranted,
        FriendsPermissionWasNotGranted,
        UserCanceledPurchase,
        FailToPurchaseItem
    }
}
