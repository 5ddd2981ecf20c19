/*
 * Wraps PlayerPrefs keys in typed properties and methods, each reading or writing its own fixed
 * key, so changing a key name loses what players already saved under it. Booleans pass through
 * GetBool and SetBool as the ints 1 and 0. Objects pass through StoreObject and LoadObject as
 * Newtonsoft JSON strings. Per-player settings append the player's secret key or user id to the
 * key name. SaveFacebookLoginState and SavePlayerPrefs make the same PlayerPrefs.Save call.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PirateKings.Managers.Friends;
using UnityEngine;

/// <summary>
/// The game's saved data on PlayerPrefs: how the player last logged in, the cached player and
/// island, language, tutorial, notification and per-player settings. Every value is read from and
/// written to PlayerPrefs at once; the Save calls flush them to disk.
/// </summary>
public static class SaveManager
{
    public enum SavedLoginType
    {
        None,
        Regular,
        GameCenter,
        Facebook
    }

    #region Login state

    public static bool IsConnectedRegular
    {
        get { return GetBool("IsConnectedRegular", false); }
        set { SetBool("IsConnectedRegular", value); }
    }

    public static bool IsConnectedToFacebook
    {
        get { return GetBool("IsConnectedToFacebook", false); }
        set { SetBool("IsConnectedToFacebook", value); }
    }

    public static bool IsConnectedToGameCenter
    {
        get { return GetBool("IsConnectedToGameCenter", false); }
        set { SetBool("IsConnectedToGameCenter", value); }
    }

    public static bool HasFBError
    {
        get { return GetBool("HasFBError", false); }
        set { SetBool("HasFBError", value); }
    }

    public static string RegularSecretKey
    {
        get { return PlayerPrefs.GetString("RegularSecretKey", string.Empty); }
        set { PlayerPrefs.SetString("RegularSecretKey", value); }
    }

    public static string RegularUserName
    {
        get { return PlayerPrefs.GetString("RegularUserName", string.Empty); }
        set { PlayerPrefs.SetString("RegularUserName", value); }
    }

    /// <summary>
    /// The strongest login seen on this device, kept to resolve a save conflict.
    /// </summary>
    public static SavedLoginType HighestLoginSaved
    {
        // The stored int is cast back without a check, so a value outside the enum reads as an
        // unnamed SavedLoginType rather than None.
        get { return (SavedLoginType)PlayerPrefs.GetInt("HighestLoginSaved", (int)SavedLoginType.None); }
        set { PlayerPrefs.SetInt("HighestLoginSaved", (int)value); }
    }

    public static int HighestLoginRank
    {
        // -1 means that no rank has been recorded yet.
        get { return PlayerPrefs.GetInt("HighestLoginRank", -1); }
        set { PlayerPrefs.SetInt("HighestLoginRank", value); }
    }

    public static string HighestLoginUserName
    {
        get { return PlayerPrefs.GetString("HighestLoginUserName", string.Empty); }
        set { PlayerPrefs.SetString("HighestLoginUserName", value); }
    }

    public static void SaveFacebookLoginState()
    {
        // Flushes every pending PlayerPrefs change, not only the login values.
        PlayerPrefs.Save();
    }

    public static bool IsUsingPGS()
    {
        return GetBool("IsUsingPGS", false);
    }

    public static void SetUsingPGS(bool isUsing)
    {
        SetBool("IsUsingPGS", isUsing);
    }

    /// <summary>
    /// Every secret key this device has logged in with, comma separated, for support requests.
    /// </summary>
    public static string AllSecretKeys
    {
        get { return PlayerPrefs.GetString("AllSecretKeys", string.Empty); }
    }

    public static void AddSecretKeyToLog(string secretKey)
    {
        if (string.IsNullOrEmpty(secretKey))
            return;
        // The stored list is split again on each call, dropping empty pieces, and a key already
        // present is not added twice: with "a,b" stored, adding "c" gives "a,b,c" and adding "b"
        // changes nothing.
        var keys = new List<string>(AllSecretKeys.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        if (keys.Contains(secretKey))
            return;
        keys.Add(secretKey);
        PlayerPrefs.SetString("AllSecretKeys", string.Join(",", keys.ToArray()));
    }

    #endregion

    #region Cached player

    public static string LastPlayerCKID
    {
        get { return PlayerPrefs.GetString("LastPlayerCKID", null); }
        set { PlayerPrefs.SetString("LastPlayerCKID", value); }
    }

    public static string LastPlayerName
    {
        get { return PlayerPrefs.GetString("LastPlayerName", null); }
        set { PlayerPrefs.SetString("LastPlayerName", value); }
    }

    public static int LastSlotMachineTokenCount
    {
        get { return PlayerPrefs.GetInt("LastSlotMachineTokenCount", 0); }
        set { PlayerPrefs.SetInt("LastSlotMachineTokenCount", value); }
    }

    public static bool LastSlotMachineFreeCoin
    {
        get { return GetBool("LastSlotMachineFreeCoin", false); }
        set { SetBool("LastSlotMachineFreeCoin", value); }
    }

    public static void StorePlayerImage(Player player)
    {
        // Passing null clears the saved player, and LoadPlayerImage then returns null.
        StoreObject("PlayerImage", player);
    }

    public static Player LoadPlayerImage()
    {
        return LoadObject<Player>("PlayerImage");
    }

    public static void StorePlayerIslandImage(PlayerIsland island)
    {
        StoreObject("PlayerIslandImage", island);
    }

    public static PlayerIsland LoadPlayerIslandImage()
    {
        return LoadObject<PlayerIsland>("PlayerIslandImage");
    }

    public static FriendsCollection FriendsCollection
    {
        get { return LoadObject<FriendsCollection>("FriendsCollection"); }
        set { StoreObject("FriendsCollection", value); }
    }

    public static int SavedCompletedIslandsLockLevel
    {
        get { return PlayerPrefs.GetInt("SavedCompletedIslandsLockLevel", -1); }
        // -1 is the default when no lock level has been saved.
        set { PlayerPrefs.SetInt("SavedCompletedIslandsLockLevel", value); }
    }

    public static void SetLastReadNewsDateTime()
    {
        // The local time is stored as the decimal text of its DateTime.ToBinary number, which
        // GetLastReadNews parses back with FromBinary.
        PlayerPrefs.SetString("LastReadNews", DateTime.Now.ToBinary().ToString());
    }

    public static DateTime GetLastReadNews()
    {
        long binary;
        // A missing or unparsable value reads as DateTime.MinValue, earlier than any real date.
        return long.TryParse(PlayerPrefs.GetString("LastReadNews", string.Empty), out binary) ? DateTime.FromBinary(binary) : DateTime.MinValue;
    }

    #endregion

    #region Settings and tutorials

    public static string SavedLanguage
    {
        get { return PlayerPrefs.GetString("SavedLanguage", string.Empty); }
        set { PlayerPrefs.SetString("SavedLanguage", value); }
    }

    public static bool FirstTimePreloginLanguage
    {
        // Defaults to true, so a fresh install counts as a first time until the flag is set to
        // false.
        get { return GetBool("FirstTimePreloginLanguage", true); }
        set { SetBool("FirstTimePreloginLanguage", value); }
    }

    public static bool FirstTimeServerLanguage
    {
        get { return GetBool("FirstTimeServerLanguage", true); }
        set { SetBool("FirstTimeServerLanguage", value); }
    }

    public static bool AreClientSideNotificationsEnabled
    {
        get { return GetBool("AreClientSideNotificationsEnabled", true); }
        set { SetBool("AreClientSideNotificationsEnabled", value); }
    }

    public static bool SawLockedIslandsNotification
    {
        get { return GetBool("SawLockedIslandsNotification", false); }
        set { SetBool("SawLockedIslandsNotification", value); }
    }

    public static void SetIsEnterNameTutorialDone(string secretKey, bool isDone)
    {
        // The secret key is appended to the key name, so each account on the device keeps its own
        // flag, e.g. "EnterNameTutorialDone_" followed by the key.
        SetBool("EnterNameTutorialDone_" + secretKey, isDone);
    }

    public static bool GetShowAutoSpinTutorialPopup(string secretKey)
    {
        return GetBool("AutoSpinTutorialPopup_" + secretKey, false);
    }

    public static void SetShowAutoSpinTutorialPopup(string secretKey, bool wasShown)
    {
        SetBool("AutoSpinTutorialPopup_" + secretKey, wasShown);
    }

    public static bool GetAutoSpinActiveUserCtrl(string secretKey)
    {
        // Auto-spin control defaults to on for a player with no saved choice.
        return GetBool("AutoSpinActiveUserCtrl_" + secretKey, true);
    }

    public static void SetAutoSpinActiveUserCtrl(string secretKey, bool isActive)
    {
        SetBool("AutoSpinActiveUserCtrl_" + secretKey, isActive);
    }

    public static bool GetFourthShieldActiveUserCtrl()
    {
        return GetBool("FourthShieldActiveUserCtrl", true);
    }

    public static void SetFourthShieldActiveUserCtrl(bool isActive)
    {
        SetBool("FourthShieldActiveUserCtrl", isActive);
    }

    public static bool WasAskedForPublishPermissions(string userId)
    {
        // The key's existence alone records that the user was asked, and its value separately
        // records the answer, so a refusal still counts as asked.
        return PlayerPrefs.HasKey("PublishPermissions_" + userId);
    }

    public static bool DidUserGivePublishPermissions(string userId)
    {
        return GetBool("PublishPermissions_" + userId, false);
    }

    public static void SaveWasAskedForPublishPermissions(string userId, bool didGive)
    {
        SetBool("PublishPermissions_" + userId, didGive);
    }

    public static void ResetWasAskedForPublishPermissions(string userId)
    {
        // Deleting the key makes both WasAskedForPublishPermissions and
        // DidUserGivePublishPermissions return false again.
        PlayerPrefs.DeleteKey("PublishPermissions_" + userId);
    }

    public static bool IsTestCloudAnalyticsEventCrash
    {
        get { return GetBool("IsTestCloudAnalyticsEventCrash", false); }
        set { SetBool("IsTestCloudAnalyticsEventCrash", value); }
    }

    public static string CloudAnalyticsEventNameToCrash
    {
        get { return PlayerPrefs.GetString("CloudAnalyticsEventNameToCrash", string.Empty); }
        set { PlayerPrefs.SetString("CloudAnalyticsEventNameToCrash", value); }
    }

    public static void LoadPlayerPrefs()
    {
    }

    public static void SavePlayerPrefs()
    {
        PlayerPrefs.Save();
    }

    #endregion

    private static bool GetBool(string key, bool defaultValue)
    {
        // Only a stored 1 reads as true; any other int reads as false, and a missing key reads as
        // the given default.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    private static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    private static void StoreObject(string key, object value)
    {
        // A null value is written as an empty string, which LoadObject treats as absent.
        PlayerPrefs.SetString(key, value == null ? string.Empty : JsonConvert.SerializeObject(value));
    }

    private static T LoadObject<T>(string key) where T : class
    {
        string json = PlayerPrefs.GetString(key, string.Empty);
        // Empty or missing entries return null without calling the deserializer, which is why T
        // must be a class.
        return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<T>(json);
    }
}
