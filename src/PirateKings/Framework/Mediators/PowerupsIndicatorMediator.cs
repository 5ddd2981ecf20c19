/*
 * Drives a cycling indicator of active timed powerups, with a default item taken from the
 * carousel. On register it subscribes to every powerup's Activated event, the view's click and
 * switch-period events, and the wheel's spin events. It then seeds the carousel with the timed
 * powerups already active and displays the first item. Activating a timed powerup adds it to the
 * carousel and attaches a Stopped handler, and a stop removes it. Both of these redisplay and
 * restart the view's switch timer, and each timer expiry advances to the next item. A click opens
 * the powerup store, and a wheel spin disables the indicator until the spin ends.
 */
using System.Collections.Generic;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Views;
using PirateKings.Framework.Services;
using PirateKings.Managers.Analytics;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Mediators
{
    
public class PowerupsIndicatorMediator : Mediator
{
    [Inject]
    public PowerupsIndicatorView View { get; set; }

    [Inject]
    public IPopupManager PopupManager { get; set; }
    
    [Inject]
    public IPowerupManager PowerupsManager { get; set; }

    [Inject]
    public PowerupIconsData PowerupsIcons { get; set; }
    
    private PowerupsCarousel _powerupsCarousel;
    
    public override void OnRegister()
    {
        base.OnRegister();

        _powerupsCarousel = new PowerupsCarousel();
        SubscribeOnPowerupsStoreEvents();
        SubscribeOnViewEvents();
        SubscribeToWheelEvents();
        LoadActivePowerups();
        SetInitialState();
    }

    public override void OnRemove()
    {
        base.OnRemove();

        UnsubscribeFromViewEvents();
        UnsubscribeFromPowerupsStoreEvents();
        UnsubscribeFromWheelEvents();
    }

    private void SubscribeToWheelEvents()
    {
        // Removing before adding leaves exactly one subscription, even if this runs more than once
        // against the same wheel instance.
        Wheel.Instance.OnSpinStarterd -= OnWheelSpinStarted;
        Wheel.Instance.OnSpinStarterd += OnWheelSpinStarted;
        
        Wheel.Instance.OnFinishSpin -= OnWheelSpinEnd;
        Wheel.Instance.OnFinishSpin += OnWheelSpinEnd;
        
    }

    private void UnsubscribeFromWheelEvents()
    {
        // The wheel singleton may already be gone at teardown, so unsubscribing is skipped in that
        // case.
        if (Wheel.Instance == null)
        {
            return;
        }
        Wheel.Instance.OnSpinStarterd -= OnWheelSpinStarted;
        Wheel.Instance.OnFinishSpin -= OnWheelSpinEnd;
    }

    private void SubscribeOnPowerupsStoreEvents()
    {
        // Every powerup gets an Activated handler, timed or not; OnPowerupsActivated filters out
        // the non-timed ones.
        foreach (PowerupBase powerup in PowerupsManager.Powerups)
        {
            powerup.Activated -= OnPowerupsActivated;
            powerup.Activated += OnPowerupsActivated;
        }
    }

    private void UnsubscribeFromPowerupsStoreEvents()
    {
        foreach (PowerupBase powerup in PowerupsManager.Powerups)
        {
            powerup.Activated -= OnPowerupsActivated;
            // Stopped handlers are only ever attached to timed powerups, on activation or in
            // LoadActivePowerups, so only those need detaching.
            var timedPowerup = powerup as TimedPowerup;
            if (timedPowerup != null)
            {
                timedPowerup.Stopped -= OnPowerupStopped;
            }
        }
    }

    private void OnWheelSpinEnd(WheelSegmentEconomy economy)
    {
        View.SetInteractable(true);
    }

    private void OnWheelSpinStarted(bool obj)
    {
        View.SetInteractable(false);
    }

    private void OnPowerupStopped(PowerupType startedPowerup)
    {
        // The handler detaches itself on each stop; the next activation attaches it again, so a
        // powerup never holds more than one Stopped handler from here.
        TimedPowerup powerup = PowerupsManager.GetPowerUp(startedPowerup) as TimedPowerup;
        
        if (powerup == null)
        { return; }
        
        powerup.Stopped -= OnPowerupStopped;
        
        RemoveActivatedPowerupFromList(powerup);
    }

    private void OnPowerupsActivated(PowerupType startedPowerup)
    {
        // Only timed powerups enter the carousel; anything else that activates is ignored by the
        // indicator.
        TimedPowerup powerup = PowerupsManager.GetPowerUp(startedPowerup) as TimedPowerup;
        
        if (powerup == null)
        { return; }
        
        powerup.Stopped -= OnPowerupStopped;
        powerup.Stopped += OnPowerupStopped;
        
        AddActivatedPowerupToList(powerup);
    }

    private void SubscribeOnViewEvents()
    {
        View.IndicatorClicked -= OnIndicatorClicked;
        View.IndicatorClicked += OnIndicatorClicked;
        
        View.SwitchPeriodOver -= OnViewSwitchPeriodIsOver;
        View.SwitchPeriodOver += OnViewSwitchPeriodIsOver;
    }

    private void UnsubscribeFromViewEvents()
    {
        View.IndicatorClicked -= OnIndicatorClicked;
        View.SwitchPeriodOver -= OnViewSwitchPeriodIsOver;
    }

    private void OnIndicatorClicked()
    {
        PopupManager.ShowPopup<EmptyPopupData>(PopupNamesType.PowerupsStore, new EmptyPopupData { IsFxPopup = true });
        AnalyticsManager.LogPowerUpStoreOpen(PowerUpStoreOpenTrigger.NavButton);
    } 
    
    private void SetInitialState()
    {
        DisplayNextPowerup();
    }

    /// <summary>
    /// Only timed powerups that are already active when the mediator registers are added. The
    /// carousel is reset after filling, before SetInitialState makes the first MoveNext call.
    /// </summary>
    private void LoadActivePowerups()
    {
        foreach (PowerupBase powerup in PowerupsManager.Powerups)
        {
            var timedPowerup = powerup as TimedPowerup;

            bool isActive = timedPowerup != null && timedPowerup.IsActive;

            if (isActive)
            {
                _powerupsCarousel.AddPowerup(timedPowerup.Type);
                timedPowerup.Stopped -= OnPowerupStopped;
                timedPowerup.Stopped += OnPowerupStopped;
            }
        }

        _powerupsCarousel.Reset();
    }

    private void RemoveActivatedPowerupFromList(TimedPowerup powerup)
    {
        _powerupsCarousel.Remove(powerup.Type);
        DisplayNextPowerup();
        // Restarting the timer gives the newly shown item a full IndicatorSwitchPeriod before
        // OnViewSwitchPeriodIsOver advances again.
        View.ResetAndStartSwitchTimer(View.IndicatorSwitchPeriod);
    }

    private void AddActivatedPowerupToList(TimedPowerup powerup)
    {
        _powerupsCarousel.AddPowerup(powerup.Type);
        DisplayNextPowerup();
        View.ResetAndStartSwitchTimer(View.IndicatorSwitchPeriod);
    }


    /// <summary>
    /// Advances the carousel and compares the result with what the view currently shows. If either
    /// powerup lookup gives null, the display is left unchanged. The fourth argument is the next
    /// item's remaining seconds, or 0 for the default item. The fifth argument is the current
    /// powerup's remaining seconds, or 0 when the view is on its default item. For example, if the
    /// view shows a powerup with 120 s left and the next item is the default, the call is
    /// DisplayPowerup(default sprite, type, true, 0, 120).
    /// </summary>
    private void DisplayNextPowerup()
    {
        PowerupsCarousel.PowerupIconItem itemToDisplay = _powerupsCarousel.MoveNext();
        TimedPowerup currentPowerup = (TimedPowerup)PowerupsManager.GetPowerUp(View.CurrentPowerup);
        TimedPowerup nextPowerup = (TimedPowerup)PowerupsManager.GetPowerUp(itemToDisplay.Type);

        if (currentPowerup == null || nextPowerup == null)
        { return; }

        // The icon is looked up before the branch, but only the non-default branch uses it; the
        // default branch shows View.DefaultButtonSprite.
        Sprite powerupIcon = PowerupsIcons[nextPowerup.Type];

        if(itemToDisplay.IsDefault)
        {
            if (!View.IsDefaultPowerup)
            {
                View.DisplayPowerup(View.DefaultButtonSprite, itemToDisplay.Type, true, 0, currentPowerup.RemainingSeconds);
            }
            else
            {
                View.DisplayPowerup(View.DefaultButtonSprite, itemToDisplay.Type, true, 0, 0);
            }
        }
        else
        {
            // display next active powerup
            if (!View.IsDefaultPowerup)
            {
                View.DisplayPowerup(powerupIcon, itemToDisplay.Type, false, nextPowerup.RemainingSeconds, currentPowerup.RemainingSeconds);
            }
            else
            {
                // set default timer to 0 since now we have active powerups
                View.DisplayPowerup(powerupIcon, itemToDisplay.Type, false, nextPowerup.RemainingSeconds, 0);
            }
        }
    }

    private void OnViewSwitchPeriodIsOver()
    {
        DisplayNextPowerup();
    }
}
}
