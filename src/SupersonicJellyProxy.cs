/// <summary>
/// The game's wrapper over the rewarded-video SDK: starts the SDK once, sets up rewarded video for
/// the signed-in player, shows a video and forwards app pause and resume.
/// </summary>
public static class SupersonicJellyProxy
{
    private const string APP_KEY = "rewarded-video-app-key";

    private static bool _isStarted;

    public static void InitializePlugin()
    {
        if (_isStarted)
        {
            return;
        }
        _isStarted = true;
        Supersonic.Agent.start();
    }

    /// <summary>
    /// Videos are requested for the player's public id (the login key when there is none).
    /// </summary>
    public static void InitializeRewardedVideo()
    {
        var login = LoginResponseContainer.LoginResponse;
        string userId = string.Empty;
        if (login != null)
        {
            userId = login.PlayerMetaData != null && !string.IsNullOrEmpty(login.PlayerMetaData.PublicId)
                ? login.PlayerMetaData.PublicId
                : login.Key;
        }
        Supersonic.Agent.initRewardedVideo(APP_KEY, userId);
    }

    public static void ShowVideo()
    {
        Debugger.Log("Playing a rewarded video");
        Supersonic.Agent.showRewardedVideo();
    }

    public static void ReportAppPause(bool didPause)
    {
        if (!_isStarted)
        {
            return;
        }
        if (didPause)
        {
            Supersonic.Agent.onPause();
        }
        else
        {
            Supersonic.Agent.onResume();
        }
    }
}
