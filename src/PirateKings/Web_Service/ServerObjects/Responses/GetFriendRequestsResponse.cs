/*
 * Response adding an array of friend requests to the base fields.
 */
using PirateKings.Managers.Friends;

namespace PirateKings.Web_Service.ServerObjects.Responses
{
	public class GetFriendRequestsResponse : BaseServerResponse
	{
		public FriendRequest[] FriendRequests;
	}
}
