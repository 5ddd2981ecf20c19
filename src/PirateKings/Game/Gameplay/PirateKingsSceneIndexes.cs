/*
 * Fixed scene indexes 0 to 3, with separate indexes for the main mobile/web scene (2) and the main
 * desktop scene (3).
 */
namespace PirateKings.Game.Gameplay
{
    public static class PirateKingsSceneIndexes
    {
        public const int BOOTSTRAPPER_SCENE_INDEX = 0;
        public const int PRELOADER_SCENE_INDEX = 1;
        public const int MAIN_MOBILE_AND_WEB_SCENE_INDEX = 2;
        public const int MAIN_DESKTOP_SCENE_INDEX = 3;

    }
}
