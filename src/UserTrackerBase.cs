/*
 * Serves as the base class for install and attribution trackers. Initialize runs InitTracker and
 * then GetTrackingData. Each Report method builds an event name, mostly from UserTrackingEventType
 * names, and sends it through the virtual SendEvent or SendRichEvent hooks. Most Report methods
 * also report to Facebook directly through JellyServiceLocator. The base hooks are empty, so a
 * subclass decides what reaches its tracker, while the Facebook calls still happen.
 */
using System;
using System.Collections.Generic;
using MideRel;
using MideRel.Logs;

public class UserTrackerBase
{
    public enum UserTrackingEventType
    {
        Launch,
        FinishIsland,
        FBConnect,
        Sale,
        TutorialEnded,
        StartGame,
        PirateBought,
        InviteSent
    };

    /// <summary>
    /// Key under which ReportSessionStart sends the value passed to it.
    /// </summary>
    private const string SESSION_START_CKID_VALUE_KEY = "CKID";

    protected virtual void InitTracker() { }
    protected virtual void SendAppOpenEvent() { }
    protected virtual void SendEvent(string eventName) { }
    protected virtual void GetTrackingData() { }

    public void Initialize()
    {
        InitTracker();
        GetTrackingData();
    }

    #region Report Tracking

    public void ReportAppOpened()
    {
        SendAppOpenEvent();
    }

    public void ReportFBConnect()
    {
        SendRichEvent(UserTrackingEventType.FBConnect.ToString(), new Dictionary<string, string>());
        JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent(UserTrackingEventType.FBConnect.ToString());
    }

    public void ReportInAppPurchase(string price, string currencyCode)
    {
        // The rich event goes out before price is parsed, so a price that Convert.ToSingle cannot
        // read throws after this event is already sent.
        SendRichEvent("af_purchase", new Dictionary<string, string>(){{"af_revenue", price},{"af_currency", currencyCode}});
        
        // Convert.ToSingle parses using the current culture. For example, "4.99" gives 4.99f where
        // '.' is the decimal separator.
        JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent(UserTrackingEventType.Sale.ToString(), Convert.ToSingle(price));
        JellyServiceLocator.PirateKingsFacebook.ReportFacebookPurchase(Convert.ToSingle(price), currencyCode);
    }

    public void ReportIslandFinish(int islandLevel)
    {
        // Level 3 gives "FinishIsland_3", which goes to Facebook and to the tracker. The level
        // also goes to Facebook's standard level event as its value.
        var eventName = string.Format("{0}_{1}", UserTrackingEventType.FinishIsland, islandLevel);
        JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent(eventName);
        JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent("fb_mobile_level_achieved", islandLevel);
        SendEvent(eventName);
    }

    public void ReportSessionStart(string secretKey)
    {
        JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent(UserTrackingEventType.StartGame.ToString());
        JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent("fb_mobile_activate_app");
        var eventDict = new Dictionary<string, string>() {{SESSION_START_CKID_VALUE_KEY, secretKey}};
        SendRichEvent(UserTrackingEventType.StartGame.ToString(), eventDict);
    }

    public void ReportPirateBought()
    {
        JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent(UserTrackingEventType.PirateBought.ToString());
        SendEvent(UserTrackingEventType.PirateBought.ToString());
    }

    public void ReportTutorialEnd()
    {
        SendEvent(UserTrackingEventType.TutorialEnded.ToString());        
        JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent(UserTrackingEventType.TutorialEnded.ToString());
        JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent("fb_mobile_tutorial_completion");
    }

    public void ReportInvitesSent(int numberOfInvites)
    {
        JellyLog.Log(string.Format("[User Tracker] sending invite sent event with: {0} invites", numberOfInvites), LogLevelType.Trace);
        // The count is sent to the tracker as a string, and to Facebook as a number.
        var eventDict = new Dictionary<string, string>() { { "NumberOfInvites", numberOfInvites.ToString() } };
        JellyServiceLocator.PirateKingsFacebook.ReportFacebookEvent(UserTrackingEventType.InviteSent.ToString(), numberOfInvites);
        SendRichEvent(UserTrackingEventType.InviteSent.ToString(), eventDict);

    }

    #endregion
    /// <summary>
    /// Base hook that does nothing, so without an override the rich events from the Report methods
    /// reach only Facebook.
    /// </summary>
    protected virtual void SendRichEvent(string EventNames, Dictionary<String, String> values)
    {
    }
}
