/*
 * Test panel whose buttons each schedule one local notification for ten seconds after the press.
 * Each uses a text constant from PirateKingStrings and a fixed identifier string. The notification
 * service is fetched once in Awake, so the buttons work only after Awake has run. The last handler
 * instead asks the prelogin manager's push deep-link handler to initialize and extract its data.
 */
using System;
using Assets.Scripts.Managers;
using MideRel;
using PirateKings.Assets.Scripts.Managers;
using UnityEngine;

namespace PirateKings.Debug.AdminPanel.PreloginScene
{
	public class LocalNotificationTestPanel : MonoBehaviour
	{
		private IClientSideNotifications _clientSideNotifications;

		private void Awake()
		{
			_clientSideNotifications = JellyServiceLocator.ClientSideNotifications;
		}

		public void OnDamagedItem()
		{
			// DateTime.Now is local time, so the notification is scheduled ten seconds after the
			// press in the device's time zone. The handlers differ only in their text constant and
			// identifier string.
			_clientSideNotifications.RegisterNotification(
				PirateKingStrings.LocalNotifications.LocalGeneralDamaged, 
				"LocalGeneral_Damaged", 
				DateTime.Now.AddSeconds(10)
			);
		}

		public void OnCanBuyIslandItem()
		{
			_clientSideNotifications.RegisterNotification(
				PirateKingStrings.LocalNotifications.LocalGeneralCanBuy, 
				"LocalGeneral_CanBuy", 
				DateTime.Now.AddSeconds(10)
			);
		}
		
		public void OnWeMissYou()
		{
			_clientSideNotifications.RegisterNotification(
				PirateKingStrings.LocalNotifications.LocalGeneralMissYou, 
				"LocalGeneral_MissYou", 
				DateTime.Now.AddSeconds(10)
			);
		}

		public void OnSpinsAreFull()
		{
			_clientSideNotifications.RegisterNotification(
				PirateKingStrings.LocalNotifications.LocalSpinsFull, 
				"LocalSpins_Full", 
				DateTime.Now.AddSeconds(10)
			);
		}

		public void OnFreeCoinIsAvailable()
		{
			_clientSideNotifications.RegisterNotification(
				PirateKingStrings.LocalNotifications.LocalDailycoin, 
				"LocalDailycoin", 
				DateTime.Now.AddSeconds(10)
			);
		}

		public void OnFullBucket()
		{
			_clientSideNotifications.RegisterNotification(
				PirateKingStrings.LocalNotifications.LocalBucketFull, 
				"LocalBucket_Full", 
				DateTime.Now.AddSeconds(10)
			);
		}


		public void OnPirateSleeping()
		{
			_clientSideNotifications.RegisterNotification(
				PirateKingStrings.LocalNotifications.LocalBucketFullSleep, 
				"LocalBucket_FullSleep", 
				DateTime.Now.AddSeconds(10)
			);
		}

		public void OnExtractNotification()
		{
			PreloginManager preloginManager = JellyServiceLocator.PreloginManager;
			preloginManager.PushNotificationDeepLinkHandler.InitializeAndExtractDeepLinkData();
		}
	}
}
