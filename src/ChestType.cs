/// <summary>
/// The chest an avatar came out of.
/// </summary>
public enum ChestType
{
    Avatar,
    Wooden,
}
