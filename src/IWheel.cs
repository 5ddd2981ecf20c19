/*
 * Declares the wheel's events, state flags, scene parts and commands, so other objects use this
 * contract rather than the concrete wheel. The end of a spin carries a WheelSegmentEconomy. The
 * queued switch animation returns a promise callers can chain on.
 */
using System;
using Smackware.Promises;
using UnityEngine;

/// <summary>
/// The spin wheel as other objects see it (JellySingletonHolder&lt;IWheel, Wheel&gt;.Instance).
/// </summary>
public interface IWheel
{
    event Action<WheelSegmentEconomy> OnFinishSpin;
    event Action<bool> OnSpinStarterd;

    bool AddedShield { get; }
    bool IsSpinning { get; }
    bool IsPlayingSwitchAnimation { get; }
    bool HasQueuedWheelSwitch { get; }
    Transform AnimationContainer { get; }
    Transform WheelMesh { get; }
    SpinBar SpinBar { get; }
    Button WheelButton { get; set; }

    void AdjustToIsland(PlayerIsland island, WheelEconomy economy, bool immediate);
    Promise PlayQueuedWheelSwitchAnimation();
    void ShowWheel();
    void HideWheel();
    void SetButtonVisibility(bool isVisible, Action callback = null);
    void SetWheelAndButtonVisibility(bool isVisible);
    void WheelValueTweenHandler();
}
