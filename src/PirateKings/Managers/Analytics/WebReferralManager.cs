using System;
using MideRel.Logs;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using System.Runtime.InteropServices;
using MideRel;

namespace PirateKings.Managers.Analytics
{
  /// <summary>
  /// MonoBehaviour for managing URL referrals for AdWords-like advertising.
  /// </summary>
  public class WebReferralManager : MonoBehaviour
  {
    private const string GET_REFERRAL_JS_FUNCTION_NAME = "GetReferral";
    private const string GET_REFERRAL_JS_CALLBACK_FUNCTION_NAME_S = @"GetHttpGetParamsCallback";

    public Action<Dictionary<string, string>> _resultCallback = null;
    private Dictionary<string, string> _result;
    private string _gameObjectName;

    private void Awake()
    {
      _gameObjectName = gameObject.name;
    }

    public void ParseHttpParams(Action<Dictionary<string, string>> resultCallback)
    {
      _result = null;
      _resultCallback = resultCallback;
      GetHttpParamsInternal(_gameObjectName);
    }

    private void GetHttpParamsInternal(string callbackGameObjectName)
    {
      #if UNITY_WEBPLAYER
      // attempt getting the "ref" parameter from the URL that was used for launching the game.
      Application.ExternalCall(GET_REFERRAL_JS_FUNCTION_NAME, callbackGameObjectName, GET_REFERRAL_JS_CALLBACK_FUNCTION_NAME_S);
      #endif
    }

    private void GetHttpGetParamsCallback(string referrals)
    {
      JellyServiceLocator.TraceLogManager.WriteEntry("WebReferralManager::GetHttpGetParamsCallback() referrals=" + referrals, "Main");
      try
      {
        if (!string.IsNullOrEmpty(referrals))
        {
          //The url that opens the game may contain a  "?ref="
          //parameter in the query string with the following values intended to be sent back to the server.
          //adnet  - The name of the source offering(IronSrouce, TapJoy, Refersion, etc.)
          //adref  - The referral id for that offering(TopJoy standard offer, Transaction ID, a Refersion custom field value)
          //In the URL below the “ref” parameter would be "tapjoy.123456789".
          //http://game.example/game_test/game.html?ref=tapjoy.123456789
          string[] refValues = referrals.Split('.');
          if (refValues.Length > 1)
          {
            var d = new Dictionary<string, string>();
            d.Add("adnet", refValues[0]);
            d.Add("adref", refValues[1]);
            _result = d;
          }
        }
      }
      catch
      {
        _result = null;
      }
      finally
      {
        JellyServiceLocator.TraceLogManager.WriteEntry("WebReferralManager::GetHttpGetParamsCallback() finally section", "Main");
        if (_resultCallback != null)
        {
          JellyServiceLocator.TraceLogManager.WriteEntry("WebReferralManager::GetHttpGetParamsCallback() _resultCallback called", "Main");
          _resultCallback.Invoke(_result);
        }
        else
        {
          JellyServiceLocator.TraceLogManager.WriteEntry("WebReferralManager::GetHttpGetParamsCallback() _resultCallback NOT called", "Main");
        }
      }
    }
  }
}
