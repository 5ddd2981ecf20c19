/*
 * Player request asking for a share link of a given type.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests
{
	public class GetPlayerShareLinkRequest : BasePlayerRequest
	{
		/// <summary>
		/// FriendInvite is 1, so an unset LinkType holds 0, which names no member.
		/// </summary>
		public enum ShareLinkType
		{
			FriendInvite = 1
		}

		public ShareLinkType LinkType;

		public GetPlayerShareLinkRequest(string secretKey, string sessionToken, string businessToken, ShareLinkType linkType) : base(secretKey, sessionToken, businessToken)
		{
			LinkType = linkType;
		}
	}
}
