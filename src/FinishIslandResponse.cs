using Assets.Scripts.Web_Service;
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.DataObjects;

public class FinishIslandResponse : BaseServerResponse
{
	public IslandShopPrices NewIslandShopPrice;

    public CompletedIslandEconomy PreviousCompletedIslandEconomy;

    /// <summary>
    /// The player's new Wheel economy after he reaches the new island in the game.
    /// </summary>
    public WheelEconomyData WheelEconomy;

    /// <summary>
    /// Valid only with an OK error code and a non-null WheelEconomy; the other fields may still be
    /// null.
    /// </summary>
    public override bool IsValid
    {
        get { return base.IsValid && WheelEconomy != null; }
    }
}
