/*
 * Texts and background images for a chest's navigation and menu displays, all plain strings.
 */
namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects
{
    public class ChestClientData
    {
        public string NavText;
        public string MenuText;
        public string NavBackgroundImage;
        public string MenuBackgroundImage;
    }
}
