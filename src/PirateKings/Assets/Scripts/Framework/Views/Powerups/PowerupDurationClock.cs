/*
 * StartTimer turns the remaining seconds into an end time and draws the fill at once. Update then
 * redraws it each frame until the time runs out, or until Stop empties it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.Framework.Views.Powerups
{
    /// <summary>
    /// Round clock on a power-up store item: its fill shows the share of the run still left and
    /// drains each frame while running.
    /// </summary>
    public class PowerupDurationClock : MonoBehaviour
    {
        [SerializeField] private Image _fill = null;

        private float _endTime;
        private int _totalDuration;
        private bool _running;

        public void StartTimer(int remainingSeconds, int totalDuration)
        {
            // Clamping to at least 1 keeps the division in UpdateFill from dividing by zero. With
            // 30 seconds left of 60, the fill starts at 0.5.
            _totalDuration = Mathf.Max(1, totalDuration);
            _endTime = Time.time + remainingSeconds;
            _running = true;
            UpdateFill();
        }

        public void Stop()
        {
            _running = false;
            SetFill(0f);
        }

        private void Update()
        {
            if (_running)
            {
                UpdateFill();
            }
        }

        private void UpdateFill()
        {
            float left = Mathf.Max(0f, _endTime - Time.time);
            SetFill(left / _totalDuration);
            // Once the time is up, the fill rests at 0 and Update stops redrawing it.
            if (left <= 0f)
            {
                _running = false;
            }
        }

        private void SetFill(float amount)
        {
            if (_fill != null)
            {
                _fill.fillAmount = amount;
            }
        }
    }
}
