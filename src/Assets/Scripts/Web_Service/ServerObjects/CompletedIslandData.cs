/*
 * Pairs an island index with its upgrade level, both stored as bytes (0 to 255); the parameterless
 * constructor leaves both at 0.
 */
namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class CompletedIslandData
    {
        public byte IslandIndex;
        public byte UpgradeLevel;

        public CompletedIslandData(byte islandIndex, byte upgradeLevel)
        {
            IslandIndex = islandIndex;
            UpgradeLevel = upgradeLevel;
        }

        public CompletedIslandData()
        {
            
        }
    }
}
