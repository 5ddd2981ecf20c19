/*
 * Analytics values naming where an incentive was offered.
 */
using UnityEngine;

namespace PirateKings.Managers.Analytics
{
    public enum IncentiveTrigger
    {
        WheelScreen,
        Menu,
        OutOfSpins,
        SlotMachine,
        PromoPopup,
        Steal
    }
}
