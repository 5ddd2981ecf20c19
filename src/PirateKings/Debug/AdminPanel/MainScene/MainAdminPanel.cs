/*
 * Main-scene debug panel whose public methods are button handlers calling services and singletons.
 * They clear saved preferences and the asset bundle cache, manage the trace log and show Facebook
 * and gift popups. Others print gift queries to the console, reset achievements and check an ad
 * SDK integration. When the panel is enabled, it fills an input field with the key from the
 * current login response, if one exists.
 */
using System.Collections.Generic;
using Assets.Scripts.Managers;
using Facebook.Unity;
using MideRel;
using MideRel.Facebook.DataTypes.SdkCallResults;
using PirateKings.Debug.AdminPanel.Common;
using PirateKings.Framework.DataTypes;
using UnityEngine;
using UnityEngine.UI;
using Web_Service.ServerObjects.DataObjects;
using PirateKingsConfigurationEditor;
using PirateKings.Game.Gameplay;

namespace PirateKings.Debug.AdminPanel.MainScene
{
	public class MainAdminPanel : AbstractAdminPanel
	{
		[SerializeField]
		private InputField _secretKeyInputField;

		protected void OnEnable()
		{
			if (LoginResponseContainer.LoginResponse != null)
			{
				_secretKeyInputField.text = LoginResponseContainer.LoginResponse.Key;
			}
		}

		public void ClearPlayerPrefs()
		{
			// Deletes every PlayerPrefs key, so all values stored that way are lost.
			PlayerPrefs.DeleteAll();
		}

		public void SendTraceLog()
		{
			ExternalLinkManager.SendTraceLog();
		}

		public void ClearAssetBundles()
		{
			// Caching.CleanCache removes all cached asset bundles, so the next
			// LoadFromCacheOrDownload call fetches them again.
			Caching.CleanCache();
		}

		public void DeleteTraceLog()
		{
			JellyServiceLocator.TraceLogManager.DeleteLog("Main");
		}

		public void OnBackButton()
		{
			JellyServiceLocator.AndroidInput.OnEscape();
		}

		public void OnFBConnect()
		{
			// The three Facebook popup handlers differ only in popup type. Each passes no trigger.
			JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.Connect, PopupTrigger.None);
		}

		public void OnFBConnectInvite()
		{
			JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.Invite, PopupTrigger.None);
		}

		public void OnFBConnectConnected()
		{
			JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.Connected, PopupTrigger.None);
		}

		public void ShowInviteGiftPopup()
		{
			JellySingletonHolder<InvitePopup, InvitePopup>.Instance.ShowGift(true, true);
		}

		public void PrintInputLock()
		{
			JellyServiceLocator.InputManager.PrintInputLock();
		}

		public void ResetAllAchievement()
		{
			GameCenterManager.ResetAchievements();
		}

		public void OnRequestFriendsPermissionClick()
		{
			// The request needs an active Facebook login; without one, it is only logged.
			if (!JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
			{
				Debugger.Log("Can't ask for friends permission. User isn't connected to facebook", Debugger.LogLevelType.Log);
				return;
			}

			JellyServiceLocator.PirateKingsFacebook.AskForFriendsPermission((success, failReason) =>
			{
				// On success the Facebook-connected flag is saved and the preloader scene is
				// loaded, so startup runs again.
				if (success)
				{
					SaveManager.IsConnectedToFacebook = true;
					Application.LoadLevel(PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX);
				}
				else
				{
					Debugger.Log("User didn't provide friends permission", Debugger.LogLevelType.Log);
				}
			});
		}

		public void OnValidateSupersonicIntegration()
		{
			Supersonic.Agent.validateIntegration();
		}

		public void SendGift()
		{
			UnityEngine.Debug.Log("SendGift");
			JellyServiceLocator.GiftManager.SendGift("1", new List<string>());
		}

		public void GetUserGifts()
		{
			UnityEngine.Debug.Log("GetUserGifts");
			// Gifts arrive through a callback, while friends and gift boxes below are returned
			// directly.
			JellyServiceLocator.GiftManager.GetUserGifts((gifts) =>
			{
				foreach (var gift in gifts)
				{
					UnityEngine.Debug.Log(gift.ToString());
				}
			});
		}

		public void GetAllFriends()
		{
			UnityEngine.Debug.Log("GetAllFriends");
			var friends = JellyServiceLocator.GiftManager.GetAllFriends();
			foreach (var friend in friends)
			{
				UnityEngine.Debug.Log(friend.ToString());
			}
		}

		public void GetGiftBoxes()
		{
			UnityEngine.Debug.Log("GetGiftBoxes");
			var boxes = JellyServiceLocator.GiftManager.GetGiftBoxes();
			foreach (var box in boxes)
			{
				UnityEngine.Debug.Log(box.ToString());
			}
		}

		public void SendFourthShieldPopup()
		{
			JellyServiceLocator.StrangePopupManager.ShowPopup(PopupNamesType.SendFourthShield);
		}
	}
}
