/*
 * Where an avatar is shown; OutOfScreen is value 0, the default.
 */
namespace PirateKings.Game.MyPirateAvatar.DataTypes
{
    public enum PirateAvatarLocationType
    {
        OutOfScreen,
        Wheel,
        Island
    }
}
