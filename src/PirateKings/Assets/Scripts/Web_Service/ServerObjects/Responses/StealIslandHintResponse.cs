/*
 * Carries one island index for a steal hint, nested in other responses.
 */
namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class StealIslandHintResponse
    {
        public int IslandIndex;
    }
}
