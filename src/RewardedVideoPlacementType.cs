/// <summary>
/// Where a rewarded video was offered. Sent to the server as its number and echoed back.
/// </summary>
public enum RewardedVideoPlacementType
{
    None = 0,
    Default,
    MainscreenRV,
    DailyBonusRV,
    OutOfSpinsRV,
    StealRV,
    BottleRV,
}
