/*
 * Where the pirate character's bucket sits; Hiden is value 0, so it is the default.
 */
namespace PirateKings.Game.MyPirateAvatar.Controllers
{
    public enum PirateCharacterBucketPositionType
    {
        Hiden,
        Wheel,
        Island
    }
}
