/*
 * Maps app-open and plain events onto a single SendTrackingEvent call with empty value and
 * currency. That method's body is empty, and rich events keep the empty base hook, so nothing
 * leaves this tracker.
 */
using System;
using UnityEngine;
using MideRel.Logs;
using MideRel.Utils.JBMonoHelper;

public class WebTracker : UserTrackerBase
{
    protected override void SendAppOpenEvent()
    { 
        // App open is reported under the Launch event name.
        SendTrackingEvent(UserTrackingEventType.Launch.ToString(), String.Empty, String.Empty);
    }

    protected override void SendEvent(string eventName)
    {
        SendTrackingEvent(eventName, String.Empty, String.Empty);
    }
    
    protected override void GetTrackingData()
    {
        
    }

    private static void SendTrackingEvent(string eventname, string valuestr, string currency = "")
    {
        
    }
}
