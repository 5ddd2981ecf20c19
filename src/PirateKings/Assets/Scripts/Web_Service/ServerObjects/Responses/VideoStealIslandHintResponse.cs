/*
 * Server reply to a video-rewarded steal hint, carrying the hint's island index, the remaining cap
 * count and the ad provider name.
 */
using PirateKings.Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class VideoStealIslandHintResponse : BaseServerResponse
    {
        public int RemainingStealHintRVCap;
        public StealIslandHintResponse StealHint;
        public string AdProvider;

    }
}
