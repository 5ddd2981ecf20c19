namespace PirateKings.Assets.Scripts.Framework.DataTypes.Treasure
{
    /// <summary>
    /// Chest rewards: the kinds of prize a wooden (video) chest gives. The numbers are the server's
    /// prize types.
    /// </summary>
    public class ChestsTriggerController
    {
        public enum ChestPrizeType
        {
            None = 0,
            Cash = 1,
            Spins = 2,
            Stars = 3,
            Shields = 4,
            SlotCoins = 5,
            PirateAvatar = 6,
            SpecialPirateAvatar = 7,
        }
    }
}
