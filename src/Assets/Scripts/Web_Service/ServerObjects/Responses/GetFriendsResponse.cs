/*
 * Response with a friend list, a timestamp and a status.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
	public class GetFriendsResponse : BaseServerResponse
	{
		/// <summary>
		/// Error is 0, so an unset Status reads as Error.
		/// </summary>
		public enum StatusType
		{
			Error,
			OK,
			Up2Date,
			InTransaction,
		}

		public SimplePlayer[] Friends;
		public long LastTimeStamp;

		public StatusType Status;
	}
}
