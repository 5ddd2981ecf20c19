/// <summary>
/// Where the power-up store is placed (an A/B setting). The server may send other numeric values.
/// </summary>
public enum PowerupStoreLocation
{
    None = 0,
}
