/*
 * Buys the current special offer bundle and plays its reward animation, holding input locked
 * throughout. Execute retains the command and starts the shop purchase with the bundle package id
 * and analytics JSON. OnPurchaseComplete then splits into success, error and cancel. On success it
 * reports the purchase, refreshes coins, spins, cash and shields in the UI, and starts the chest
 * animation. It then waits for the animation bus's sequence-end event before releasing. Errors
 * show a failure message and fail the command; a user cancel just releases it.
 */
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.Framework.Services;
using PirateKings.FX;
using PirateKings.Game.Events;
using PirateKings.InAppPurchase;
using PirateKings.Input;
using strange.extensions.command.impl;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace PirateKings.Assets.Scripts.Framework.Commands.PremiumStore
{
	public class PurchaseSpecialOfferBundleCommand : Command
	{
		[Inject]
		public CKMClient CkmClient { get; set; }

		[Inject]
		public ICoroutineService CoroutineService { get; set; }

		[Inject]
		public ITopWoodBar TopBar { get; set; }

		[Inject]
		public IPremiumStoreFxManager StoreFxManager { get; set; }
		
		[Inject]
		public IPopupManager PopupManager { get; set; }

		[Inject]
		public ILegacyInputManager InputManager { get; set; }

		[Inject]
		public IPirateKingsGameplayEventBus GameplayEvents { get; set; }

		[Inject]
		public IPirateKingsAnimationsEventBus AnimationEvents { set; get; }

		[Inject]
		public ISpecialOfferBundleDataManager SpecialOfferBundleManager { set; get; }

		/// <summary>
		/// Lock handle from LockInput, kept so the same lock is passed back on every exit path.
		/// </summary>
		private InputLockObject _inputLock;

		public PurchaseSpecialOfferBundleCommand()
		{
		}

		public override void Execute()
		{
			Retain();
			LockInput();
			var packageId = SpecialOfferBundleManager.PackageId;
			JellySingletonHolder<ShopManager, ShopManager>.Instance.BuyItem(packageId, InAppType.SpecialOfferBundle, PurchaseTriggerType.Store, string.Empty, OnPurchaseComplete, false, SpecialOfferBundleManager.BundleAnalyticsJson);
		}

		private void Success()
		{
			UnlockInput();
			Release();
		}

		private void Error()
		{
			UnlockInput();
			Fail();
		}

		private void Canceled()
		{
			UnlockInput();
			Release();
		}

		private void OnPurchaseComplete(InAppPurchaseResponse response)
		{
			JellySingletonHolder<LoadingIcon, LoadingIcon>.Instance.Hide();

			if (response.IsValid)
			{
				GameplayEvents.ReportSpecialOfferPurchased(SpecialOfferBundleManager.BundleItems, SpecialOfferBundleManager.IsOneTimeOffer);
				GameplayEvents.ReportInAppPurchaseComplete(true);

				// Removing before adding keeps exactly one subscription even if this handler was
				// already attached, so Success cannot run twice for one sequence.
				AnimationEvents.SpecialOfferAnimationSequenceEnd -= OnSpecialOfferAnimationSequenceEnd;
				AnimationEvents.SpecialOfferAnimationSequenceEnd += OnSpecialOfferAnimationSequenceEnd;

				UpdateUserResourcesAmongTheGame();

				// The animation's own callback only reports the chest animation end; the command
				// finishes later, when SpecialOfferAnimationSequenceEnd arrives.
				StoreFxManager.PlaySpecialOfferAnimation(SpecialOfferBundleManager.BundleItems, OnSpecialOfferPurchasedAnimationEnded);
				
				if (SpecialOfferBundleManager.IsOneTimeOffer)
				{
					SpecialOfferBundleManager.MarkOneTimeOfferBought();
				}
			}
			else if (response.ErrorCode != ErrorCodeType.PurchaseCancelled)
			{
				PopupManager.ShowTextMessage(PirateKingStrings.SimpleTextPopup.PurchaseFailure, false, 2f);
				GameplayEvents.ReportInAppPurchaseComplete(false);
				Error();
			}
			else
			{
				Canceled();
			}
		}

		private void UpdateUserResourcesAmongTheGame()
		{
			// Only slot machine coins are added per item. Other resource types get no per-item
			// update here; spins, cash and shields are instead set from the client's latest player
			// image below.
			foreach (var bundleItem in SpecialOfferBundleManager.BundleItems)
			{
				var playerResourceType = bundleItem.Valuable;
				switch (playerResourceType)
				{
					case PlayerResourceType.SlotMachineCoin:
						JellySingletonHolder<SlotMachine, SlotMachine>.Instance.AddCoins(bundleItem.Amount);
						break;
				}
			}

			JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(CkmClient.LatestPlayerImage.Spins);
			JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash);
			JellySingletonHolder<SlotMachine, SlotMachine>.Instance.ShowAndUpdateButton();
			JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateShields(CkmClient.LatestPlayerImage.Shields);
		}

		private void OnSpecialOfferPurchasedAnimationEnded()
		{
			AnimationEvents.ReportSpecialOfferChestAnimationEnd();
		}

		private void OnSpecialOfferAnimationSequenceEnd()
		{
			// Unsubscribes first so later sequence-end events from other purchases do not reach
			// this finished command.
			AnimationEvents.SpecialOfferAnimationSequenceEnd -= OnSpecialOfferAnimationSequenceEnd;
			Success();
		}

		private void LockInput()
		{
			_inputLock = InputManager.LockInput(new InputLockRequest(InputMode.None, GetType().Name, "Play Purchase Animation"));
		}

		private void UnlockInput()
		{
			InputManager.UnlockInput(_inputLock);
		}
	}
}
