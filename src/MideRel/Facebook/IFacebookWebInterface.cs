/*
 * Payment entry reached through IFacebookManager.Web; the purchase result, or a failure reason
 * with a message, comes back through callbacks.
 */
using System;
using MideRel.Facebook.DataTypes.SdkCallResults;

namespace MideRel.Facebook
{
    /// <summary>
    /// Facebook calls that only exist on the web canvas (payments).
    /// </summary>
    public interface IFacebookWebInterface
    {
        /// <summary>
        /// Every parameter except productId is optional; quantity defaults to one.
        /// </summary>
        void Pay(string productId,
                 int quantity = 1,
                 string requestId = null,
                 int? quantityMin = null,
                 int? quantityMax = null,
                 string pricepointId = null,
                 string testCurrency = null,
                 Action<FacebookSdkPayApiCallResult> resultCallback = null,
                 Action<FacebookSdkCallFailReason, string> failCallback = null);
    }
}
