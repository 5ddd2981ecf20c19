using System;

/// <summary>
/// The local reminder notifications: the player's on/off setting, scheduling one, clearing all and
/// rebuilding them from the game state.
/// </summary>
public interface IClientSideNotifications
{
    bool IsEnabled { get; set; }

    void RecalculateLocalNotifications();

    void ClearNotifications();

    void RegisterNotification(string message, string pushId, DateTime when, bool isDisableRecalculation = false);
}
