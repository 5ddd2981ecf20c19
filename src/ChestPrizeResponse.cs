/*
 * Chest prize data; it has no base response, so no error code.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;

public class ChestPrizeResponse
{
    public int PrizeType { get; set; }

    public int? Amount { get; set; }

    public int TotalReceived;

    public BuyPirateAvatarResponse BuyChestResponse { get; set; }
}
