/*
 * Unity view for the power-ups nav button. Its caller pushes each power-up to show through
 * DisplayPowerup, which swaps the icon and starts or stops the stopwatch, while the view itself
 * only raises events. A repeating switch timer raises SwitchPeriodOver after every period until it
 * is restarted.
 */
using System;
using System.Collections;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
    /// <summary>
    /// Nav button showing the running power-ups in turn, with the time left of the one shown; with
    /// none running it shows the default store button. Clicking it opens the power-up store.
    /// </summary>
    public class PowerupsIndicatorView : View
    {
        [SerializeField] private Image _icon = null;
        [SerializeField] private UnityEngine.UI.Button _button = null;
        [SerializeField] private StopWatch _stopWatch = null;
        [SerializeField] private Sprite _defaultButtonSprite = null;
        /// <summary>
        /// Seconds between switches, exposed read-only through IndicatorSwitchPeriod.
        /// </summary>
        [SerializeField] private float _indicatorSwitchPeriod = 3f;

        /// <summary>
        /// The running switch coroutine, kept so that a restart can stop it first.
        /// </summary>
        private Coroutine _switchTimer;

        public event Action IndicatorClicked;
        public event Action SwitchPeriodOver;

        public float IndicatorSwitchPeriod { get { return _indicatorSwitchPeriod; } }
        public Sprite DefaultButtonSprite { get { return _defaultButtonSprite; } }
        /// <summary>
        /// Until the first DisplayPowerup call, the view reports SpinCap as the current power-up
        /// and reports the default state.
        /// </summary>
        public PowerupType CurrentPowerup { get; private set; } = PowerupType.SpinCap;
        public bool IsDefaultPowerup { get; private set; } = true;

        public void OnIndicatorClicked()
        {
            IndicatorClicked.SafeInvoke();
        }

        public void SetInteractable(bool interactable)
        {
            if (_button != null)
            {
                _button.interactable = interactable;
            }
        }

        /// <summary>
        /// previousRemainingSeconds is the time left of the icon being replaced (0 for the default one).
        /// </summary>
        public void DisplayPowerup(Sprite icon, PowerupType type, bool isDefault, int remainingSeconds, int previousRemainingSeconds)
        {
            CurrentPowerup = type;
            IsDefaultPowerup = isDefault;
            if (_icon != null)
            {
                _icon.sprite = icon;
            }

            if (_stopWatch != null)
            {
                // The default icon stops the stopwatch. A running power-up restarts it with its
                // remaining seconds, so a value of 90 counts down from 90.
                if (isDefault) { _stopWatch.Stop(); } else { _stopWatch.StartTimer(remainingSeconds); }
            }

            Debugger.Log(isDefault ? "Power-ups button: store" : string.Format("Power-ups button: {0}, {1}s left", type, remainingSeconds));
        }

        public void ResetAndStartSwitchTimer(float seconds)
        {
            // Stops the previous loop so only one timer raises SwitchPeriodOver; without this,
            // each call would add another loop.
            if (_switchTimer != null)
            {
                StopCoroutine(_switchTimer);
            }
            _switchTimer = StartCoroutine(SwitchTimer(seconds));
        }

        /// <summary>
        /// Loops until stopped. With 3 seconds the event fires 3, 6 and 9 seconds after the start,
        /// and so on. Unity also stops the loop when this object is deactivated.
        /// </summary>
        private IEnumerator SwitchTimer(float seconds)
        {
            while (true)
            {
                yield return new WaitForSeconds(seconds);
                SwitchPeriodOver.SafeInvoke();
            }
        }
    }
}
