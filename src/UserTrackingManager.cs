/*
 * Wraps a single user tracker, always an AppsFlyerTracker created in the constructor. It passes
 * each report call through, returning early if the tracker is null. Initialize must run once
 * before reports, so that the AppsFlyer setup and conversion-data request happen first.
 */
using MideRel.Logs;


public class UserTrackingManager
{
    private const string USD_CURRENCY_CODE = "USD";

    private UserTrackerBase _userTracker;
    private bool _isInitialized;

    public float APPS_FLYER_TIMEOUT_SECONDS = 15f;

    public UserTrackingManager()
    {
        _userTracker = new AppsFlyerTracker();
    }

    public void Initialize()
    {
        // Unlike the Report methods, this call has no null check.
        _userTracker.Initialize();
    }

    public void ReportIslandFinish(int finishedIslandLevel)
    {
        if (_userTracker == null)
            return;

        _userTracker.ReportIslandFinish(finishedIslandLevel);
    }

    public void ReportFBConnect()
    {
        if (_userTracker == null)
            return;

        _userTracker.ReportFBConnect();
    }

    public void ReportSessionStart(string secretKey)
    {
        if (_userTracker == null)
            return;

        _userTracker.ReportSessionStart(secretKey);
    }

    public void ReportPirateBought()
    {
        if (_userTracker == null)
            return;

        _userTracker.ReportPirateBought();
    }

    public void ReportInAppPurchase(string price, string currencyCode)
    {
        if (_userTracker == null)
            return;

        // The currencyCode argument is not forwarded. USD_CURRENCY_CODE is always passed instead,
        // so every purchase is reported as USD.
        _userTracker.ReportInAppPurchase(price, USD_CURRENCY_CODE);
    }

    public void ReportTutorialEnd()
    {
        if (_userTracker == null)
            return;

        _userTracker.ReportTutorialEnd();

    }

    public void ReportInviteSent(int numberOfInvites)
    {
        if (_userTracker == null)
            return;

        _userTracker.ReportInvitesSent(numberOfInvites);
    }

    public void ReportAppOpen()
    {
        if (_userTracker == null)
            return;

        _userTracker.ReportAppOpened();
    }
}
