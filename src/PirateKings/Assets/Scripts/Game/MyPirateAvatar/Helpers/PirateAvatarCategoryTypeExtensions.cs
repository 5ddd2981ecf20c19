using I2.Loc;
using PirateKings.Game.MyPirateAvatar.DataTypes;

namespace PirateKings.Assets.Scripts.Game.MyPirateAvatar.Helpers
{
    /// <summary>
    /// Display text of avatar categories.
    /// </summary>
    public static class PirateAvatarCategoryTypeExtensions
    {
        /// <summary>
        /// The translation of the term named after the category (for example "Rare").
        /// </summary>
        public static string ToLocalizedString(this PirateAvatarCategoryType category)
        {
            return ScriptLocalization.Get(category.ToString());
        }
    }
}
