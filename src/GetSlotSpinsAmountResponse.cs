using Assets.Scripts.Web_Service.ServerObjects.DataObjects;

public class GetSlotSpinsAmountResponse : BaseServerResponse
{
	/// <summary>
	/// The free spin flag is separate from the token count below.
	/// </summary>
	public bool HasFreeSpin;

	/// <summary>
	/// Number of slot spins that Player can use before being limited
	/// </summary>
	public int SlotSpinTokens;
}
