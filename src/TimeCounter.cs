using System;
using UnityEngine;


/// <summary>
/// A countdown measured in unscaled real time, so pausing the game's time scale does not slow it.
/// </summary>
public class TimeCounter : MonoBehaviour {
    private bool _isInit;
    private float _totalSeconds;

    private float _lastDelta = 0f;
    private float _initTime = 0f;

    public event Action OnTimerDone;
    public event Action<TimeSpan> OnTimerTick;

    /// <summary>
    /// startTimeSeconds is a Time.realtimeSinceStartup value, and the countdown runs from that
    /// moment. It stays paused until Run is called; a total of zero or less is refused.
    /// </summary>
    public bool Init(float totalSeconds, float startTimeSeconds = 0) {
        if (totalSeconds <= 0)
            return false;

        _isInit = true;
        _totalSeconds = totalSeconds;
        _initTime = startTimeSeconds;

        Pause();

        return true;
    }

    private void Update()
    {
        float currentDelta = _totalSeconds - (Time.realtimeSinceStartup - _initTime);

        if (currentDelta < 0)
        {
            if (OnTimerDone != null)
                OnTimerDone();

            currentDelta = 0f;
            Pause();
        }

        // Ticks fire only when the whole-second value changes, so there is about one tick per
        // second. The first frame usually ticks, because _lastDelta starts at 0.
        if (OnTimerTick != null && Mathf.FloorToInt(_lastDelta) != Mathf.FloorToInt(currentDelta))
        {
            var span = TimeSpan.FromSeconds(currentDelta);
            OnTimerTick(span);
        }
        _lastDelta = currentDelta;
    }

    public void Pause() {
        enabled = false;
    }

    public void Run() {
        if (!_isInit)
            return;

        enabled = true;
    }

    private void OnDestroy() {
        OnTimerTick = null;
        OnTimerDone = null;
    }
}
