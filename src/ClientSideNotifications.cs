/*
 * Keeps the device's scheduled local push notifications in step with game state: when
 * notifications are enabled, the language changes, or the app pauses, it cancels everything
 * through ELANManager and schedules a fresh set. RecalculateLocalNotifications does the main work.
 * It checks the enabled setting, game initialization and the server's login flag, then picks one
 * general reminder and schedules it three times. It then adds special-offer, spins, daily-coin and
 * bucket-full pushes as their conditions hold. RegisterNotification turns each target time into a
 * delay in seconds, and its optional flag decides whether the next pause triggers a reschedule.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Web_Service;
using I2.Loc;
using MideRel.Utils;
using PirateKings.Assets.Scripts.Managers;

public class ClientSideNotifications : IDisposable, IClientSideNotifications
{
    /// <summary>
    /// Set by every RegisterNotification call. When the most recent call passed true,
    /// OnApplicationPause skips rescheduling.
    /// </summary>
    bool _isDisableRecalculation;

    /// <summary>
    /// Cancels any notifications left scheduled before subscribing, so the object starts from an
    /// empty schedule. Dispose removes both subscriptions.
    /// </summary>
    public ClientSideNotifications()
    {
        ClearNotifications();
        LocalizationManager.OnLocalizeEvent += LocalizationManagerOnLocalizeEvent;
        JBMonoHelper.HelperGameObject.ApplicationPause += OnApplicationPause;
    }

    public bool IsEnabled
    {
        get { return SaveManager.AreClientSideNotificationsEnabled; }
        // The value is persisted first, so RecalculateLocalNotifications reads true through the
        // getter. Turning it off cancels all pending notifications.
        set
        {
            SaveManager.AreClientSideNotificationsEnabled = value;
            if (value)
                RecalculateLocalNotifications();
            else
            {
                ClearNotifications();
            }
        }
    }

    #region IDisposable Members

    public void Dispose()
    {
        JBMonoHelper.HelperGameObject.ApplicationPause -= OnApplicationPause;
        LocalizationManager.OnLocalizeEvent -= LocalizationManagerOnLocalizeEvent;
    }

    #endregion

    void LocalizationManagerOnLocalizeEvent()
    {
        RecalculateLocalNotifications();
    }

    /// <summary>
    /// Can be called repeatedly because each run rebuilds the whole schedule from scratch. It
    /// returns without changes while disabled, or before GameManager exists and finishes
    /// initializing.
    /// </summary>
    public void RecalculateLocalNotifications()
    {
        if (IsEnabled == false)
            return;
        if (GameManager.Instance == null || !GameManager.Instance.IsInit)
            return;//we're not ready yet, loading data, no bonusses etc ;
        // Clearing comes before the server check, so when the login response is missing or
        // disallows local pushes, no notifications stay scheduled.
        ClearNotifications();
        if (LoginResponseContainer.LoginResponse == null || !LoginResponseContainer.LoginResponse.IsLocalPushEnabled)
            return;//server specified that local pushes shouldn't be sent

        // Only one general reminder is chosen, in priority order: a damaged island item beats an
        // affordable shop item, which beats the default miss-you message.
        string bodyText;
        string pushId;
        //island damaged and reminders
        if (IslandManager.Instance.PlayerIsland != null && IslandManager.Instance.PlayerIsland.IslandData != null &&
            IslandManager.Instance.PlayerIsland.IslandObject.DamagedItemExists)
        {
            bodyText = PirateKingStrings.LocalNotifications.LocalGeneralDamaged;
            pushId = "LocalGeneral_Damaged";

        }
        else if (IslandShop.Instance.NotificationCount > 0)
        {

            bodyText = PirateKingStrings.LocalNotifications.LocalGeneralCanBuy;
            pushId = "LocalGeneral_CanBuy";
        }
        else
        {
            bodyText = PirateKingStrings.LocalNotifications.LocalGeneralMissYou;
            pushId = "LocalGeneral_MissYou";
        }

        // The same message and id are scheduled for 1, 2 and 7 days from now.
        RegisterNotification(bodyText, pushId, DateTime.Now.AddDays(1));

        RegisterNotification(bodyText, pushId, DateTime.Now.AddDays(2));

        RegisterNotification(bodyText, pushId, DateTime.Now.AddDays(7));

        RegisterSpecialOfferPush();

        //spins
        if (GameManager.Instance.Spins <= 10)
        {
            // Only scheduled with 10 or fewer spins left, at the time the spin bar reports it will
            // be full.
            RegisterNotification(
                                    PirateKingStrings.LocalNotifications.LocalSpinsFull,
                                    "LocalSpins_Full",
                                    DateTime.Now.Add(SpinBar.Instance.GetTimeForFullSpins()));
        }

        //coins
        if (!SlotMachine.Instance.HasFreeCoin)
        {
            // While no free coin is available, the reminder fires when the token countdown reaches
            // zero.
            RegisterNotification(
                      PirateKingStrings.LocalNotifications.LocalDailycoin,
                      "LocalDailycoin",
                      DateTime.Now.AddSeconds(TokenCountdown.Instance.RemainingSeconds));
        }


        //Bucket full notification
        {
            if (IslandCashCollector.Instance.IsEnabled &&
                IslandCashCollector.Instance.IsLocked == false)
            {
                int cashCapacity = CompletedIslandsDataManager.GetAbsoluteMaxBucketCap();
                int totalCashRate = CompletedIslandsDataManager.GetTotalCashRate();
                int currentCashAmount = CompletedIslandsDataManager.GetCurrentBucketCashAmount();
                if (totalCashRate > 0 && cashCapacity > 0 &&
                    currentCashAmount < cashCapacity)
                {
                    // timeToFull is in hours. With capacity 1000, current 400 and a rate of 150,
                    // the difference of 600 gives 4 hours, so the pushes land 4 and 28 hours from
                    // now. The guards above keep the rate and the remaining space positive, which
                    // rules out dividing by zero or landing on a past time.
                    var difference = (float)(cashCapacity - currentCashAmount);
                    var timeToFull = difference / totalCashRate;
                    RegisterNotification(
                        PirateKingStrings.LocalNotifications.LocalBucketFull,
                        "LocalBucket_Full",
                        DateTime.Now.AddHours(timeToFull));
                    RegisterNotification(
                        PirateKingStrings.LocalNotifications.LocalBucketFullSleep,
                        "LocalBucket_FullSleep",
                        DateTime.Now.AddHours(timeToFull + 24f));
                }
            }
        }

        // Called once, after all scheduling calls of this pass.
        ELANManager.FinalizePlayerPrefChanges();
    }


    /// <summary>
    /// Adds the special-offer ending reminder only when the offer manager exists and asks for it,
    /// using the manager's own message and send time.
    /// </summary>
    void RegisterSpecialOfferPush()
    {
        var soManager = MideRel.JellyServiceLocator.SpecialOfferBundleBundleDataManager;
        if (soManager == null)
            return;
        if (soManager.ShouldSendRemainder)
            RegisterNotification(soManager.RemainderPushMessage, "Special_Offer_Ending", soManager.SendRemainderPushAt);
    }





    public void ClearNotifications()
    {
        ELANManager.CancelAllNotifications();
    }

    /// <summary>
    /// The delay is the whole number of seconds between when and now, truncated by the long cast. A
    /// time one day ahead yields just under 86400, and a past time yields a negative delay. The
    /// title is fixed.
    /// </summary>
    public void RegisterNotification(string message, string pushId, DateTime when, bool isDisableRecalculation = false)
    {
        _isDisableRecalculation = isDisableRecalculation;
        ELANManager.SendNotification(
            "Pirate Kings",
            message,
            pushId,
            (long)(when - DateTime.Now).TotalSeconds);
    }

    IDictionary CreateNotificationDataForIos(string pushId)
    {
        IDictionary dict =
            new Dictionary<string, object>
                {
                    {
                        "notificationData",
                        new Dictionary<string, string>
                            {
                                {"Id", pushId},
                            }
                    }
                };
        return dict;
    }

    /// <summary>
    /// Reschedules only when the app goes to the background, not on resume, so the delays are
    /// measured from the moment of leaving.
    /// </summary>
    void OnApplicationPause(bool didPause)
    {
        if (_isDisableRecalculation)
            return;//once we applied a notification we don't need to recalculate when returning to app

        if (didPause)
            RecalculateLocalNotifications();
    }
}
