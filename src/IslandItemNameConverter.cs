/// <summary>
/// The word a player reads for an island item in attack messages ("your ship was destroyed").
/// </summary>
public static class IslandItemNameConverter
{
    public static string GetItemName(IslandItemType type)
    {
        switch (type)
        {
            case IslandItemType.Animals:
                return "animal";
            case IslandItemType.Artifacts:
                return "statue";
            case IslandItemType.Building:
                return "building";
            case IslandItemType.Nature:
                return "tree";
            case IslandItemType.Ships:
                return "ship";
            default:
                return type.ToString().ToLowerInvariant();
        }
    }
}
