/*
 * Analytics event named Loading_main_scene, carrying no properties.
 */
namespace PirateKings.CloudAnalytics.EventTypes
{
    public class LoadingMainSceneEvent : AbstractCloudAnalyticsEvent
    {
        public LoadingMainSceneEvent() : base("Loading_main_scene")
        {
        }
    }
}
