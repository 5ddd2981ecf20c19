/*
 * Avatar rarity categories; Unknown is value 0 and so the default.
 */
namespace PirateKings.Game.MyPirateAvatar.DataTypes
{
    public enum PirateAvatarCategoryType
    {
     Unknown,
     Common,
     Rare,
     Special,
     Legendary
    }
}
