/*
 * Declares an internal world-asset data type that has no fields or methods.
 */
namespace Assets.Scripts.Web_Service.ServerObjects
{
    internal class WorldAssetData
    {
    }
}
