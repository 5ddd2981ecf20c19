/*
 * Sets up a small context for the power-up store. Its two store views get mediators, popup data
 * and the popup-closed signal are shared singletons, and the buy button's signal runs
 * FakeBuyPowerupCommand. ILegacyInputManager resolves to FakeLegacyInputManager, so views that
 * inject it work without the gameplay input system. As in GameplayContext, the default command
 * binder is replaced by a signal-driven one.
 */
using System;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using UnityEngine;
using PirateKings.Framework.Mediators;
using MideRel;
using PirateKings.Assets.Scripts.Framework.Contexts.Util;
using PirateKings.Framework.Views;
using PirateKings.Framework.Commands.IncentiveReward;
using PirateKings.Framework.Commands.Popups;
using PirateKings.Input;
using PirateKings.Framework.Services;
using PirateKings.Managers;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.BinderHelpers;
using PirateKings.Framework.Mediators.FriendsConnect;
using PirateKings.Framework.Views.FriendsConnect;
using PirateKings.Framework.Views.Indicators;
using PirateKings.Framework.Mediators.Indicators;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Managers.Friends;
using PirateKings.Framework.Signals.Popups;
using PirateKings.Framework.Signals.ShareGame;
using PirateKings.Framework.Signals.System;
using PirateKings.Framework.Commands.IncentiveReward;
using PirateKings.Assets.Scripts.Framework.Mediators.NavButtons;
using PirateKings.Assets.Scripts.Framework.Mediators.Player;
using PirateKings.Assets.Scripts.Framework.Mediators.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.Views.Powerups;
using PirateKings.Assets.Scripts.Framework.Mediators.Popups;
using PirateKings.Assets.Scripts.Framework.Mediators.Leaderboard;
using PirateKings.Assets.Scripts.Framework.Mediators.PremiumStore;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Assets.Scripts.Framework.Mediators.FriendsConnect;
using PirateKings.Assets.Scripts.Framework.Signals.FriendsConnect;
using PirateKings.Assets.Scripts.Framework.Commands.FriendsConnect;
using PirateKings.Assets.Scripts.Framework.Commands.PremiumStore;
using PirateKings.Assets.Scripts.Framework.Commands.Powerups;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Assets.Scripts.Framework.Signals.PremiumStore;
using PirateKings.Framework.Mediators.FriendsConnector;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Assets.Scripts.Framework.Mediators.Popups;

namespace PirateKings.Framework
{
	public class PowerupContext : BaseMvcsContext
	{
		/// <summary>
		/// Passes true as the base's second argument, where GameplayContext passes false.
		/// </summary>
		public PowerupContext(MonoBehaviour view) : base(view, true)
		{
			// stuff you want to trigger as soon as the context is created, goes here
		}

		#region register and bind

		protected override void mapBindings()
		{
			BindServices();
			BindViewToMediators();
			// stuff that will only exist as long as the context does, goes here
			BindSignals();
			BindSignalsToCommands();
		}

		private void BindServices()
		{
			// EmptyPopupData and PopupClosedSignal are single shared instances, so every mediator
			// injected with them sees the same object.
			injectionBinder.Bind<EmptyPopupData>().ToSingleton();
			injectionBinder.Bind<PopupClosedSignal>().ToSingleton();

			// Satisfies ILegacyInputManager with the do-nothing class below instead of
			// LegacyInputManager.
			injectionBinder.Bind<ILegacyInputManager>().To<FakeLegacyInputManager>().ToSingleton();
		}


		private void BindViewToMediators()
		{
			// Store views and store item views each get their own mediator when they register in
			// this context.
			mediationBinder.Bind<PowerupStoreView>().To<PowerupStoreMediator>();
			mediationBinder.Bind<PowerupStoreItemView>().To<PowerupStoreItemMediator>();
		}

		private void BindSignals()
		{
			injectionBinder.Bind<BuyPowerupButtonClickSignal>().ToSingleton();
		}

		private void BindSignalsToCommands()
		{
			// Each dispatch of BuyPowerupButtonClickSignal in this context runs
			// FakeBuyPowerupCommand.
			commandBinder.Bind<BuyPowerupButtonClickSignal>().To<FakeBuyPowerupCommand>();
		}

		#endregion

		protected override void addCoreComponents()
		{
			// The base call runs first so that a default ICommandBinder exists to unbind;
			// installing SignalCommandBinder lets the binding in BindSignalsToCommands tie a
			// signal to its command.
			base.addCoreComponents();
			injectionBinder.Unbind<ICommandBinder>();
			injectionBinder.Bind<ICommandBinder>().To<SignalCommandBinder>();
		}
	}



	//this class is a no-op stand-in for the LegacyInputManager
	class FakeLegacyInputManager : ILegacyInputManager
	{
		/// <summary>
		/// The three events exist only to satisfy the interface; this class never raises them, so
		/// subscribers get no callbacks.
		/// </summary>
		public event Action<SwipeDirection, float, float> OnSwipe;
		public event Action<InputMode> OnInputChange;

		public event Action<bool> OnModalChange;

		/// <summary>
		/// Never assigned inside the class, so it keeps the default InputMode value.
		/// </summary>
		public InputMode CurrentInputMode { get; private set; }

		/// <summary>
		/// Keeps whatever value is assigned, but nothing in the class reads it.
		/// </summary>
		public bool Enabled
		{
			get;
			set;
		}

		public InputLockObject LockInput(InputLockRequest inputLockRequest)
		{
			// Callers receive null instead of a lock object; passing it back to UnlockInput does
			// nothing.
			return null;
		}

		public void UnlockInput(InputLockObject inputLockObject)
		{
		}

		public void PrintInputLock()
		{

		}

		public void SetModal(params GameObject[] modal)
		{
		}

		public void ClearModal()
		{
		}

		public void SetRecursiveModal(params GameObject[] target)
		{

		}

		public void AddToModal(GameObject newObject)
		{

		}

	}

}
