/*
 * Server reply to a language change, with the language string, localized share-game data and
 * wooden-chest client data.
 */
using PirateKings.Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Framework.DataTypes;

namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class SetLanguageResponse : BaseServerResponse
    {
        public string Language;
        public ShareGameLocalizedData ShareGame;
        public ChestClientData WoodenChest;
    }
}
