/// <summary>
/// What made a popup or store offer appear; reported to analytics by name.
/// </summary>
public enum PopupTrigger
{
    None = 0,
    OutOfSpins,
    OOSInvite,
    Chest,
    AvatarChest,
    Bottle,
    WorkerPirate,
    PromoPopup,
    LoginQueue,
    Leaderboard,
    Island2Reached,
}
