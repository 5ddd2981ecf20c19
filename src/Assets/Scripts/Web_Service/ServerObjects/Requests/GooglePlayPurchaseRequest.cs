/*
 * Player request pairing an item id with a receipt signature on top of the base credentials.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class GooglePlayPurchaseRequest : BasePlayerRequest
    {
        public string ItemId;
        public string ReceiptSignature;

        /// <summary>
        /// Both strings are stored as given; neither is validated or checked against the other
        /// here.
        /// </summary>
        public GooglePlayPurchaseRequest(string secretKey, string sessionToken, string businessToken, string itemId,
            string receiptSignature)
            : base(secretKey, sessionToken, businessToken)
        {
            ItemId = itemId;
            ReceiptSignature = receiptSignature;
        }
    }
}
