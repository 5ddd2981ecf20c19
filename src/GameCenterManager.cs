/*
 * Signs the player into the Google Play Games social platform and reacts to the outcome.
 * Initialize activates the platform and starts authentication. ProcessAuthentication refreshes
 * achievements, records whether Play Games is in use and calls GameCenterFinishedAuthentication.
 * That handler raises OnFinishedAuthentication and, for a login flagged through
 * DidInitiateGooglePlayLogin, either shows a failure popup or may restart login.
 * OpenAchievementsPage sets a flag that CheckForRelogin and the finish handler use to spot a
 * sign-out made from the achievements UI.
 */
using System;
using MideRel;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using PirateKings.Game.Gameplay;

public static class GameCenterManager
{
  public static event Action<bool> OnFinishedAuthentication;
  public static bool IsUserAuthenticated {
    get { return Social.localUser.authenticated; }
  }

  public static bool DidFinishInit { get; private set; }
  public static bool OpenedAchievementsPage { get; private set; }
  public static bool DidInitiateGooglePlayLogin { get; set; }


  public static void Initialize()
  {
    Debugger.Log("GameCenterManager is initializing");
    GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
    GooglePlayGames.PlayGamesPlatform.Activate();
    // When the user is already authenticated no callback runs, so DidFinishInit and the event are
    // left untouched.
    if (!Social.Active.localUser.authenticated)
    {
      DidFinishInit = false;
      Social.localUser.Authenticate(ProcessAuthentication);
    }
  }
  
  public static string GetUserID() 
  {
    if (IsUserAuthenticated) 
      return Social.localUser.id;

    Debugger.Log("User is NOT authenticated to social game service");

    return null;
  }

  public static void ResetAchievements()
  {
  }

  static void ProcessAuthentication(bool success) 
  {
    Debugger.Log("GameCenterManager processing authentication with success: " + success);
      
    if (success) {
      Debugger.Log("Authenticated, checking achievements");
      AchievementManager.RefreshAchievements();
    }
    
    SaveManager.SetUsingPGS(success);
    GameCenterFinishedAuthentication(success);
  }

  static void ResetAchievementsHandler(bool status)
  {
    if(status)
    {
      Debugger.Log("Achievements successfully resetted!");
      AchievementManager.RefreshAchievements();
    }
    else
    {
      Debugger.Log("Achievements reset failure!");
    }
  }
  
  static void ReloginOnPlayLogout()
  {
    if(!JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
    {
      SaveManager.IsConnectedRegular = false;
      SaveManager.IsConnectedToGameCenter = false;
      SaveManager.SaveFacebookLoginState();
      JellySingletonHolder<GameManager, GameManager>.Instance.Relogin();
    }
  }
  
  public static void OpenAchievementsPage()
  {
    OpenedAchievementsPage = true;
    Social.Active.ShowAchievementsUI();
  }
  
  static void GameCenterFinishedAuthentication(bool success)
  {
    DidFinishInit = true;

    if(OnFinishedAuthentication != null) {
      OnFinishedAuthentication(success);
    }

    // Only a login started through DidInitiateGooglePlayLogin, outside the preloader scene and
    // with a GUIManager present, gets the UI handling below; the flag is cleared so the next
    // authentication is not treated the same way.
    if(Application.loadedLevel == PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX || JellySingletonHolder<GUIManager, GUIManager>.Instance == null || !DidInitiateGooglePlayLogin) {
      return;
    }

    DidInitiateGooglePlayLogin = false;

    if(!success) {
      JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.LoginFailed, false, 2);
      return;
    }
      
    // An authentication that follows opening the achievements page and leaves the user signed in
    // just consumes that flag and does nothing else.
    if(OpenedAchievementsPage && IsUserAuthenticated) {
      OpenedAchievementsPage = false;
      return;
    }
    
    if(!JellyServiceLocator.PirateKingsFacebook.IsLoggedIn) {
      ReloginOnPlayLogout();
    }
  }

  public static void CheckForRelogin()
  {
    // Coming back from the achievements page unauthenticated counts as a sign-out: Play Games use
    // is switched off, and login restarts if Facebook is not logged in either.
    if (OpenedAchievementsPage && !IsUserAuthenticated)
    {
      OpenedAchievementsPage = false;
      SaveManager.SetUsingPGS(false);
      ReloginOnPlayLogout();
    }
  }
  
  public static void UpdateAchievementProgress(Achievement achievement, double amount, Action<bool> callback=null) 
  {
    // The callback gets false, and nothing is reported, when the user is not signed in or the
    // achievement is already completed.
    if (!IsUserAuthenticated) {
      callback.SafeInvoke(false);
      Debugger.Log("User is NOT authenticated to social game service");
      return;
    }
    
    if(achievement.Completed) {
      callback.SafeInvoke(false);
      Debugger.Log(achievement.Id + " is already completed");
      return;
    }

    Debugger.Log("Adding " + amount + " to achievement " + achievement.Id);
    Social.Active.ReportProgress(achievement.Id, amount, callback);
  }
}
