/*
 * Analytics store kinds: the regular store and the powerup store.
 */
using PirateKings.Framework.DataTypes.Store;

namespace PirateKings.Managers.Analytics
{
    public enum StoreType
    {
        Regular,
        PowerUp
    }
}
