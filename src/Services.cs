/*
 * Static shortcuts that fetch services from JellyServiceLocator on every access and cache nothing,
 * so callers always get whatever the locator holds at that moment.
 */
using MideRel;
using PirateKings.Game.Events;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Input;

/// <summary>
/// Shortcuts to the services the attack sequence uses: those of JellyServiceLocator, plus the
/// other-player island manager bound in the gameplay context.
/// </summary>
public static class Services
{
    public static OtherPlayerIslandManager OtherPlayerIslandManager
    {
        // Resolved through the gameplay context's GetInstance rather than a direct locator
        // property, so it follows whatever that context currently has bound.
        get { return JellyServiceLocator.GameplayContext.GetInstance<OtherPlayerIslandManager>(); }
    }

    public static ILegacyInputManager InputManager { get { return JellyServiceLocator.InputManager; } }
    public static IPirateKingsGameplayEventBus GameplayEventBus { get { return JellyServiceLocator.GameplayEventBus; } }
    public static IPirateKingsAnimationsEventBus AnimationsEventBus { get { return JellyServiceLocator.AnimationsEventBus; } }
    public static IPirateAvatarsInventory PirateAvatarsInventory { get { return JellyServiceLocator.PirateAvatarsInventory; } }
    public static PirateKingsFacebook PirateKingsFacebook { get { return JellyServiceLocator.PirateKingsFacebook; } }
    public static TraceLogManager TraceLogManager { get { return JellyServiceLocator.TraceLogManager; } }
    public static CKMClient CkmClient { get { return JellyServiceLocator.CkmClient; } }
}
