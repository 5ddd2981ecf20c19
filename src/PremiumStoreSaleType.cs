/// <summary>
/// Which store packages are on sale.
/// </summary>
public enum PremiumStoreSaleType
{
    None = 0,
    Cash,
    Spins,
    CashSpins,
}
