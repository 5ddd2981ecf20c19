using System;
using UnityEngine;

/// <summary>
/// A StopWatch whose text uses a format set in the inspector: {0} days, {1} hours, {2} minutes,
/// {3} seconds, {4} whole hours.
/// </summary>
public class StopWatchCustomFormat : StopWatch
{
    [SerializeField] private string _format = "{4:00}:{2:00}:{3:00}";

    protected override string FormatTime(TimeSpan remaining)
    {
        return string.Format(_format, remaining.Days, remaining.Hours, remaining.Minutes, remaining.Seconds, (int)remaining.TotalHours);
    }
}
