/// <summary>
/// Small arithmetic helpers.
/// </summary>
public static class MathUtil
{
    /// <summary>
    /// The price before a discount given as a fraction (0.25 for 25% off): 7.5 at 0.25 gives 10.
    /// A discount of 100% or more leaves the price as it is.
    /// </summary>
    public static float GetPricePreDiscount(float discountedPrice, float discountFraction)
    {
        if (discountFraction >= 1f)
        {
            return discountedPrice;
        }
        return discountedPrice / (1f - discountFraction);
    }
}
