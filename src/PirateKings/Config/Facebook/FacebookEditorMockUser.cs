/*
 * Serializable record of one mock user's name, id and access token.
 */
using System;

namespace PirateKings.Config.Facebook
{
	[Serializable]
	public class FacebookEditorMockUser
	{
		public string UserName;
		public string UserId;
		public string UserAccessToken;
	}
}
