/// <summary>
/// The five item slots of an island. The values 0 to 4 index the shop price arrays and follow
/// the slot order of PlayerIsland.
/// </summary>
public enum IslandItemType
{
    Animals = 0,
    Artifacts = 1,
    Building = 2,
    Nature = 3,
    Ships = 4,
}
