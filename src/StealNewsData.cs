/// <summary>
/// Holds only the amount taken in a single steal.
/// </summary>
public class StealNewsData
{
	public int StolenAmount; // How much was actually stolen
}
