using PirateKings.Framework.DataTypes.Store;

/// <summary>
/// One incentivized reward the player won: a resource and its amount.
/// </summary>
public class TalviVoDuple
{
    public PlayerResourceType Type;
    public int Amount;

    public override string ToString()
    {
        return string.Format("TalviVoDuple({0}: {1})", Type, Amount);
    }
}
