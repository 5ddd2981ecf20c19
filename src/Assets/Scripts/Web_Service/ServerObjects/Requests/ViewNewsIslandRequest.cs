/*
 * Player request carrying a news index held as a string, not a number, stored as given.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
	internal class ViewNewsIslandRequest : BasePlayerRequest
	{
		public string NewsIndex;

		public ViewNewsIslandRequest(string secretKey, string sessionToken, string businessToken, string newsIndex)
			: base(secretKey, sessionToken, businessToken)
		{
			NewsIndex = newsIndex;
		}
	}
}
