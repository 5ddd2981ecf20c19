namespace PirateKings.Framework.DataTypes.Store
{
    /// <summary>
    /// A resource the player holds: the goods of bundles and rewards.
    /// </summary>
    public enum PlayerResourceType
    {
        Cash,
        Spins,
        Shield,
        SlotMachineCoin,
    }
}
