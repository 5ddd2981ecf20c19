using System;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using MideRel.Extensions;

namespace PirateKings.Assets.Scripts.Managers
{
    /// <summary>
    /// Holds the server's power-up data (v3.6/powerups/getItems). A valid answer replaces it and
    /// raises DataUpdated; an invalid one is kept only while there is nothing better.
    /// </summary>
    public class PowerupDataManager
    {
        public event Action DataUpdated;

        public PowerupsDataResponse PowerupsData { get; private set; }

        public void GetPowerupData(Action<PowerupsDataResponse> callback)
        {
            JellyServiceLocator.CkmClient.GetPowerups(response =>
            {
                if (response != null && response.IsValid)
                {
                    PowerupsData = response;
                    DataUpdated.SafeInvoke();
                }
                else if (PowerupsData == null || !PowerupsData.IsValid)
                {
                    PowerupsData = response;
                }
                callback.SafeInvoke(response);
            });
        }
    }
}
