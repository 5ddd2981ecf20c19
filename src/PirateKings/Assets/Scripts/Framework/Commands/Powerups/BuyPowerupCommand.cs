/*
 * Buys a powerup when a buy button is clicked, keeping input locked and a loader shown from
 * Execute until the purchase and its effects finish. Execute retains the command, looks up the
 * powerup by the clicked type and hands it to PurchasePowerup, whose callback OnPurchaseEnd either
 * plays purchase effects or reports failure. Success ends in OnFxComplete, which reports the
 * purchase and calls Release; failure calls Fail. Both overrides hide the loader and drop the
 * input lock before the base call.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.Game.Events;
using PirateKings.Input;
using strange.extensions.command.impl;
using Debug = UnityEngine.Debug;

namespace PirateKings.Assets.Scripts.Framework.Commands.Powerups
{
	public class BuyPowerupCommand : Command
	{
		[Inject]
		public ICoroutineService CoroutineService { get; set; }

		[Inject]
		public IPowerupsEventBus PowerupsEventBus { get; set; }

		[Inject]
		public IPowerupManager PowerupManager { get; set; }

		[Inject]
		public ILegacyInputManager InputManager { get; set; }

		[Inject]
		public IPopupManager PopupManager { get; set; }

		[Inject]
		public PowerupFxManager PowerupFxManager { get; set; }

		private InputLockObject _inputLock;
		/// <summary>
		/// Click data captured at construction. Its PowerupType picks both the powerup and the
		/// effect branch, and its icon and trigger type feed the store and the effects.
		/// </summary>
		protected readonly BuyPowerupButtonClickSignalData _powerupData;

		public BuyPowerupCommand(BuyPowerupButtonClickSignalData data)
		{
			_powerupData = data;
		}

		public override void Execute()
		{
			// Retain keeps the command alive past Execute so the asynchronous purchase callback
			// can still reach it; Release or Fail ends it.
			Retain();
			LockInput();
			PopupManager.ShowLoader();

			var powerup = PowerupManager.GetPowerUp(_powerupData.PowerupType);
			PurchasePowerup(powerup);
		}

		/// <summary>
		/// Virtual so a subclass can route the purchase elsewhere while reusing OnPurchaseEnd.
		/// </summary>
		protected virtual void PurchasePowerup(PowerupBase powerup)
		{
			AnalyticsManager.LogInAppMultiplierAndDuration(powerup);
			JellySingletonHolder<ShopManager, ShopManager>.Instance.BuyItem(powerup.PremiumItemID, InAppType.Powerup, _powerupData.PurchaseTriggerType, string.Empty, OnPurchaseEnd);
		}

		public override void Release()
		{
			PopupManager.HideLoader();
			UnlockInput();
			base.Release();
		}

		public override void Fail()
		{
			PopupManager.HideLoader();
			UnlockInput();
			base.Fail();
		}

		private void LockInput()
		{
			_inputLock = InputManager.LockInput(new InputLockRequest(InputMode.None, "Buy powerup", "Buy powerup"));
		}

		private void UnlockInput()
		{
			InputManager.UnlockInput(_inputLock);
		}

		protected virtual void OnPurchaseEnd(InAppPurchaseResponse response)
		{
			PopupManager.HideLoader();
			if (response.IsValid)
			{
				// Miners speed closes its own popup and plays a dedicated animation. Every other
				// type plays the store effect, which closes the powerups store when the icon
				// reaches the centre.
				switch (_powerupData.PowerupType)
				{
					case PowerupType.MinersSpeed:
						PopupManager.RequestPopupClose(PopupNamesType.BuyFasterMiners);
						PowerupsEventBus.ReportBeforePowerupAnimationBegins(_powerupData.PowerupType);
						PowerupFxManager.PlayFastMinersPurchaseAnimation(OnFxComplete);
						break;
					default:
						PowerupFxManager.PlayStorePowerupPurchasedFx(_powerupData.PowerupIcon, _powerupData.PowerupType, OnBottleAnimationOnReachedCenter, OnFxComplete);
						break;
				}
			}
			else
			{
				PowerupsEventBus.ReportPowerupPurchaseFailed(_powerupData.PowerupType);
				JellySingletonHolder<GUIManager, GUIManager>.Instance.FinalizePurchaseProcess();

				PopupManager.ShowTextMessage(PirateKingStrings.SimpleTextPopup.PurchaseFailure, false, 3f);
				Fail();
			}
		}

		private void OnBottleAnimationOnReachedCenter()
		{
			PopupManager.RequestPopupClose(PopupNamesType.PowerupsStore);
		}

		private void OnFxComplete()
		{
			PowerupsEventBus.ReportPowerupSucccessfullyPurchased(_powerupData.PowerupType);
			Release();
		}
	}
}
