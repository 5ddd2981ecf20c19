/*
 * Response carrying server data for four powerups: cash multiplier, miner speed, spin cap and spin
 * regeneration.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;

namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class PowerupsDataResponse : BaseServerResponse
    {
        public CashMultiplierPowerupServerData CashMultiplierPowerup;

        public MinersSpeedPowerupServerData MinersSpeedPowerup;

        /// <summary>
        /// The field is named SpinBarCapPowerup while its type says SpinCap.
        /// </summary>
        public SpinCapPowerupServerData SpinBarCapPowerup;

        public SpinsRegenerationPowerupServerData SpinsRegenerationPowerup;
    }
}
