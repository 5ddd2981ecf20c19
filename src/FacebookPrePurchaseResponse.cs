/// <summary>
///   The response to a Facebook PrePurchase request.
/// </summary>
public class FacebookPrePurchaseResponse : BaseServerResponse
{
    /// <summary>
    /// The purchase ID that needs to be used in the purchase UI.
    /// </summary>
    public string PurchaseID;
}
