/// <summary>
/// Static holder, shared across the process, for the last LoginResponse and for flags marking which
/// login-time popups or steps are queued.
/// </summary>
public static class LoginResponseContainer {

    public static bool ShowInvitePopup;
    public static bool AreNewsQueued=false;
    public static bool IsPromotionalQueued=false;
    public static bool IsFacebookConnectedQueued=false;
    public static bool IsDailyBonusQueued=false;
    public static bool IsTryingFBConnect;

    public static LoginResponse LoginResponse { get; set; }
}
