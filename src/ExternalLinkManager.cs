using System;
using MideRel;
using MideRel.Logs;
using PirateKingsConfigurationEditor;
using UnityEngine;

public static class ExternalLinkManager
{
  const string WINDOW_OPEN_UNFORMATTED = "window.open('{0}','_blank')";
  
  const string HTTP_PREFIX = "http://";
  const string HTTPS_PREFIX = "https://";

  const string SUPPORT_PAGE_URL = "https://www.game.example/ckm/new-support/index.html";
  const string WEBSITE_URL = "http://www.studio.example";
  const string COMPANY_CKM_PAGE = "https://www.game.example/ckmpage.html";

  #region Support
  public static void OpenFAQPage()
  {
    string faqPageLink = LoginResponseContainer.LoginResponse.GetDynamicParameterByName("FAQPageLink");
    if (faqPageLink == null)
    {
      Application.OpenURL(SUPPORT_PAGE_URL);
      return;
    }
    
    Application.OpenURL(faqPageLink);
  }

  public static void OpenMainSupportPage()
  {
    bool isSendSupportEmailEnabled = LoginResponseContainer.LoginResponse.GetDynamicParameterByName("SupportEmailEnabled", "0") == "1";
    if (isSendSupportEmailEnabled)
    {
      SendSupportEmail();
      return;
    }
    
    string tracelogId = SendTraceLog();
    string url = LoginResponseContainer.LoginResponse.GetDynamicParameterByName("CustomSupportButtonLink", SUPPORT_PAGE_URL) + GetSupportParamters(tracelogId);

    Application.OpenURL(url);
  }

  //sends this message "TraceLog xxxxxx-xxxxxxxxxxx" for easy findability
  public static string SendTraceLog()
  {
    try
    {
      string log = JellyServiceLocator.TraceLogManager.ExtractLogAsClearText("Main");
      string uniqueUserId = JellyUniqueIdentifierUtil.GetUniqueIdentifier();
      string separator = ":";
      string base64Timestamp = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(DateTime.Now.ToShortTimeString()));
      string baseTracelogId = uniqueUserId + separator + base64Timestamp; 
      string tracelogId = GetTracelogId(baseTracelogId);
      
      SendTracelogToConsoleIfDevelopmentOrEditor(tracelogId, log);
      
      SendGridClient.Instance.SendEmail("TraceLog " + tracelogId, log);
      return tracelogId;
    } catch(Exception e)
    {
      return e.Message;
    }
  }

  static string GetTracelogId(string baseTracelogId)
  {
    if (PirateKingsClientMasterConfiguration.Instance.IsProduction)
    {
      return baseTracelogId;
    }
    return "DEV CLIENT: " + baseTracelogId;
  }

  static void SendTracelogToConsoleIfDevelopmentOrEditor(string traceLogId, string traceLogData)
  {
#if CKM_DEV
    SendColoredTracelogToConsoleIfEditor(traceLogId, traceLogData, "green");
 #endif
  }

  static void SendColoredTracelogToConsoleIfEditor(string traceLogId, string traceLogData, string colorName)
  {
    Debug.Log("TRACELOG ID: " + traceLogId);
    string[] lines = traceLogData.Split('\n');
    foreach(var line in lines)
    {
      Debug.Log("<color=" + colorName + ">TRACELOG: " + line + "</color>");
    }
  }

  static void SendSupportEmail()
  {
    LoginResponse loginResponse = LoginResponseContainer.LoginResponse;
    
    string supportEmail = loginResponse.GetDynamicParameterByName("SupportEmail");
    string supportTitle = loginResponse.GetDynamicParameterByName("SupportTitle");
    string supportBody = loginResponse.GetDynamicParameterByName("SupportBody");

    Debug.Log("Opening support email");

    if (supportEmail == null || supportTitle == null || supportBody == null)
    {
      JellyLog.Log("Error retrieving support parameters");
      return;
    }

    supportTitle = WWW.EscapeURL(supportTitle).Replace("+","%20"); 
    string tracelogId = SendTraceLog();
    supportBody = supportBody + "\n\n" + GetSupportEmailData(tracelogId);
    string supportMail = string.Format("mailto:{0}?subject={1}&body={2}", supportEmail, supportTitle, WWW.EscapeURL(supportBody).Replace("+","%20"));
    Debug.Log("Opening support mail: " + supportMail);
    Application.OpenURL(supportMail);
  }

  public static void OpenFanPage()
  {
    Application.OpenURL(COMPANY_CKM_PAGE);
  }

  public static void OpenStudioPage()
  {
    Application.OpenURL(WEBSITE_URL);
  }

  public static void OpenAppInStore()
  {
    
    #if UNITY_ANDROID && !UNITY_EDITOR 
    Application.OpenURL("market://details?id=com.telralor.talvivomobile");
    #else 
    Debug.Log("Please open store");
    #endif
  }

  static string GetSupportParamters(string traceLogId)
  {
    string secretKeysToSend = SaveManager.AllSecretKeys;
  
    int trim = secretKeysToSend.Length < 1000 ? secretKeysToSend.Length : 1000; //GET requests are limited to 2083 characters
  
    CKMClient ckmClient = JellyServiceLocator.CkmClient;
    return string.Format("?SK={0}&ASK={1}&FBID={2}&Name={3}&Platform={4}&OS={5}&Spins={6}&ipu={7}&TLID={8}", WWW.EscapeURL(ckmClient.SecretKey), WWW.EscapeURL(secretKeysToSend.Substring(0, trim)), WWW.EscapeURL(JellyServiceLocator.PirateKingsFacebook.UserId), WWW.EscapeURL(LoginResponseContainer.LoginResponse.PlayerMetaData.Name), WWW.EscapeURL(Application.platform.ToString()), WWW.EscapeURL(SystemInfo.operatingSystem), WWW.EscapeURL(JellySingletonHolder<GameManager, GameManager>.Instance.Spins.ToString()), WWW.EscapeURL(LoginResponseContainer.LoginResponse.IPU.ToString()), traceLogId);
  }

  static string GetSupportEmailData(string traceLogId) {
    CKMClient ckmClient = JellyServiceLocator.CkmClient;

    return string.Format(
      "\r\nPlease do not delete the text below this line" +
      "\r\n=============================================\r\n" +
      "UTC Time: {0}" +
      "\r\nGame Version: {1}" +
      "\r\nFB ID: {2}" +
      "\r\nGame ID: {3}" +
      "\r\nAll Game ID: {4}" +
      "\r\nIngame Name: {5}" +
      "\r\nPlatform: {6}" +
      "\r\nDevice: {7}" +
      "\r\nOS Version: {8}" +
      "\r\nRemaining Spins: {9}" +
      "\r\nNTVX: {10} {11}_{12}" +
      "\r\nTRACEID: {13}" +
      "\r\n=============================================",
      DateTime.UtcNow,
      PirateKingsClientMasterConfiguration.Instance.CurrentConfiguration.BuildGameVersion,
      JellyServiceLocator.PirateKingsFacebook.UserId,
      ckmClient.SecretKey,
      SaveManager.AllSecretKeys,
      LoginResponseContainer.LoginResponse.PlayerMetaData.Name,
      Application.platform,
      SystemInfo.deviceModel,
      SystemInfo.operatingSystem,
      JellySingletonHolder<GameManager, GameManager>.Instance.Spins,
      LoginResponseContainer.LoginResponse.IPU,
      LoginResponseContainer.LoginResponse.Oru,
      LoginResponseContainer.LoginResponse.Or,
      traceLogId);
  }
  #endregion

  public static void OpenPage(string redirectLink)
  {
    if (!redirectLink.ToLower().Contains(HTTP_PREFIX) && !redirectLink.ToLower().Contains(HTTPS_PREFIX)) {
      redirectLink = HTTP_PREFIX + redirectLink;
    }

    Application.OpenURL(redirectLink);
  }

  public static void OpenGameCenterHelp()
  {
  }
}
