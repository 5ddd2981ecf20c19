/// <summary>
/// Wheel-spin reply with a slot id, possible attack, steal and revenge targets, and a bonus flag.
/// </summary>
public class SpinWheelResponse : BaseServerResponse
{
    public int SlotId;
    public SimplePlayer RandomAttackTarget;
    public PlayerIsland[] StealIslands;
    public SimplePlayer[] RevengeList;
    public PlayerIsland RandomAttackIsland;
    public bool DidReceiveFBBonus;
}
