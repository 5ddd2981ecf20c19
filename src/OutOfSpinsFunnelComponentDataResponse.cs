/// <summary>
/// One step of the out-of-spins offer funnel: the store item it offers.
/// </summary>
public class OutOfSpinsFunnelComponentDataResponse
{
    public string PremiumItemID;
}
