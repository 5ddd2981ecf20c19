/// <summary>
/// Adds nothing to the base response; the empty constructor sets nothing.
/// </summary>
public class DeclineFriendResponse : BaseServerResponse
{
	public DeclineFriendResponse()
	{
	}
}
