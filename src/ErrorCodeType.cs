/// <summary>
/// The result code of a server reply. The server sends it by name.
/// </summary>
public enum ErrorCodeType
{
    /// <summary>No code received, e.g. a reply built locally after a connection failure; it is not OK.</summary>
    None = 0,
    OK,
    SessionExpired,
    InvalidRequest,
    OutOfSpins,
    Backoff,
    PurchaseCancelled,
    PlayerNotEnoughCash,
    NameContainsSwearWord,
    NameAlreadyInUse,
    OldGameClient,
    OldGameServer,
    FBTokenInvalid,
    AttemptToFBConnectOnNewUser,
}
