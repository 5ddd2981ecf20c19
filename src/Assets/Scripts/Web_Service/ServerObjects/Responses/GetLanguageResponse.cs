/*
 * Declares three small responses: one with language, share-game and wooden chest data, one
 * returning a player found by code, and one returning a share URL.
 */
using Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.DataTypes;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects;

namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class GetLanguageResponse : BaseServerResponse
    {
        public string Language;
		public ShareGameLocalizedData ShareGame;
		public ChestClientData WoodenChest;
    }

	public class GetPlayerByCodeResponse : BaseServerResponse
	{
		public SimplePlayer InvitedPlayer;
	}

	public class GetPlayerShareLinkResponse : BaseServerResponse
	{
		public string ShareUrl;
	}

}
