public class InAppPurchaseResponse : BaseServerResponse
{
    /// <summary>
    ///  The IOS response: Validation Result on the Server.
    /// </summary>
    public string Result;

    /// <summary>
    /// The Android + IOS response: the transaction ID.
    /// </summary>
    public string TransactionID;

    /// <summary>
    /// The Purchase Type
    /// </summary>
    public InAppType PurchaseType;

    /// <summary>
    ///  The amount of in game currency that the in-app purchase was for.
    /// </summary>
    public int Amount;


    /// <summary>
    /// The premium item id is returned as a string, alongside the transaction id.
    /// </summary>
    public string PremiumItemId;

    /// <summary>
    /// Number of sale remaining seconds
    /// </summary>
    public int RemainingSeconds;
}
