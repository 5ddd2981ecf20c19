/// <summary>
/// Adds nothing to the base response; the empty constructor sets nothing.
/// </summary>
public class ApproveFriendResponse : BaseServerResponse
{
	public ApproveFriendResponse()
	{
	}
}
