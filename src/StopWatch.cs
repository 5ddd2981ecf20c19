using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Counts down from a number of seconds of game time, showing the time left in its text as
/// hours:minutes:seconds, and raises End when it reaches zero.
/// </summary>
public class StopWatch : MonoBehaviour
{
    [SerializeField] protected TextMeshProUGUI _text;

    public event Action End;

    private float _remainingSeconds;
    private bool _isRunning;
    private int _shownSeconds = -1;

    public void StartTimer(int seconds)
    {
        _remainingSeconds = Mathf.Max(0, seconds);
        _isRunning = true;
        _shownSeconds = -1;
        Refresh();
    }

    /// <summary>
    /// Stops counting and leaves the text as it is, without raising End.
    /// </summary>
    public void Stop()
    {
        _isRunning = false;
    }

    protected void Update()
    {
        if (!_isRunning)
        {
            return;
        }
        _remainingSeconds -= Time.deltaTime;
        if (_remainingSeconds <= 0f)
        {
            _remainingSeconds = 0f;
            _isRunning = false;
            Refresh();
            var handler = End;
            if (handler != null)
            {
                handler();
            }
            return;
        }
        Refresh();
    }

    protected virtual string FormatTime(TimeSpan remaining)
    {
        return string.Format("{0:00}:{1:00}:{2:00}", (int)remaining.TotalHours, remaining.Minutes, remaining.Seconds);
    }

    private void Refresh()
    {
        int seconds = Mathf.CeilToInt(_remainingSeconds);
        if (seconds == _shownSeconds)
        {
            return;
        }
        _shownSeconds = seconds;
        if (_text != null)
        {
            _text.text = FormatTime(TimeSpan.FromSeconds(seconds));
        }
    }
}
