/*
 * Base server data for powerups: name, description, premium item ID and store position.
 */
namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData
{
    public class PowerupServerData
    {
        public string PowerupName;
        public string Description;
        public string PremiumItemID;
        public int IndexAtStore;
    }
}
