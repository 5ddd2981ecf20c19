/*
 * Builds the dependency graph for the gameplay scene: the constructor keeps the view and its input
 * configuration, and mapBindings registers the context with JellyServiceLocator and then fills the
 * mediation, injection and command binders. Scene objects are bound as ready-made values taken
 * from the GameplayContextView or from static Instance properties, while signals are bound as
 * shared singletons and several of them trigger commands. Two login flags decide whether power-up
 * and fourth-shield pieces are bound at all, and a third is handed to the gifting helper.
 * addCoreComponents swaps the default command binder for a signal-driven one.
 */
using Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using Assets.Scripts.Managers;
using MideRel;
using PirateKings.Assets.Scripts.Framework.Contexts.BinderHelpers;
using PirateKings.Assets.Scripts.Framework.Contexts.Util;
using PirateKings.Assets.Scripts.Framework.Mediators.NavButtons;
using PirateKings.Assets.Scripts.Framework.Mediators.Player;
using PirateKings.Assets.Scripts.Framework.Mediators.Popups;
using PirateKings.Assets.Scripts.Framework.Mediators.PremiumStore;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.Framework.Signals.PremiumStore;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Assets.Scripts.Framework.Views.Powerups;
using PirateKings.Assets.Scripts.Framework.Views.TopWoodBar;
using PirateKings.Assets.Scripts.Framework.Views.PremiumStore;
using PirateKings.Assets.Scripts.Framework.Views.NavButtons;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Framework.BinderHelpers;
using PirateKings.Framework.Commands.IncentiveReward;
using PirateKings.Framework.Commands.Popups;
using PirateKings.Framework.Commands.ShareGame;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Mediators.Indicators;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Framework.Signals.Popups;
using PirateKings.Framework.Signals.ShareGame;
using PirateKings.Framework.Signals.System;
using PirateKings.Framework.Views;
using PirateKings.Framework.Views.Indicators;
using PirateKings.Framework.Views.Player;
using PirateKings.FX;
using PirateKings.GUI;
using PirateKings.GUI.Popups;
using PirateKings.Input;
using PirateKingsConfigurationEditor;
using PirateKings.Assets.Scripts.Framework.Mediators.FriendsConnect;
using PirateKings.Assets.Scripts.Framework.Signals.FriendsConnect;
using PirateKings.Assets.Scripts.Framework.Commands.FriendsConnect;
using PirateKings.Assets.Scripts.Framework.Commands.PremiumStore;
using PirateKings.Framework.Mediators.FriendsConnect;
using PirateKings.Framework.Views.FriendsConnect;
using PirateKings.Framework.Commands.IncentiveReward;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Signals.Gameplay.Wheel;
using PirateKings.Assets.Scripts.Framework.Mediators.Leaderboard;
using PirateKings.Assets.Scripts.Framework.Views.Leaderboard;
using PirateKings.Managers.Friends;
using PirateKings.Assets.Scripts.Framework.Signals.PremiumStore;
using PirateKings.Assets.Scripts.Framework.Mediators.Powerups;
using PirateKings.Assets.Scripts.Framework.Commands.Powerups;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Framework.Views.FriendsConnector;
using PirateKings.Framework.Mediators.FriendsConnector;
using PirateKings.Framework.Signals.IncentiveReward;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.impl;
using strange.extensions.context.api;
using strange.extensions.injector.api;
using UnityEngine;
using PirateKings.Assets.Scripts.Popups;
using PirateKings.Assets.Scripts.Framework.Views;

namespace PirateKings.Framework
{
	public class GameplayContext : BaseMvcsContext
	{
		/// <summary>
		/// Input settings copied from the view at construction and bound as a singleton value in
		/// BindServices.
		/// </summary>
		private PirateKingsClientInputManagerConfiguration _inputManagerConfig;
		/// <summary>
		/// The scene's context view; BindServices, BindCameraService and the power-up helper read
		/// its serialized references, so those must be assigned in the scene before the context
		/// starts.
		/// </summary>
		private GameplayContextView _view;

		/// <summary>
		/// Both fields are set after the base constructor returns, so only code that runs later,
		/// such as mapBindings during Start, can rely on _inputManagerConfig and _view.
		/// </summary>
		public GameplayContext(GameplayContextView view)
			: base(view, false)
		{
			_inputManagerConfig = view.InputManagerConfig;
			_view = view;
		}


		#region register and bind

		/// <summary>
		/// The locator is set first. PlayIncentiveVideoSignal is unbound before BindSignals binds
		/// it again. The two feature helpers run last, after the shared services and signals are in
		/// place.
		/// </summary>
		protected override void mapBindings()
		{
			//************** stuff that will only exist as long as the context does, goes here

			//setup the service locator
			JellyServiceLocator.SetGameplayContext(this);

			// Clears any existing PlayIncentiveVideoSignal binding in this injector so that the
			// singleton binding made in BindSignals is the one that stays.
			UnbindSignals();

			BindViewToMediators();

			BindServices();
			BindSignals();
			BindSignalsToCommands();
			RegisterAndBindPowerupsTypes();
			RegisterAndBindGiftingTypes();
		}

		private void UnbindSignals()
		{
			injectionBinder.Unbind<PlayIncentiveVideoSignal>();
		}

		private void BindServices()
		{
			// ToValue binds the existing scene object, so every injection of
			// IPremiumStoreFxManager receives that same instance rather than a new one.
			injectionBinder.Bind<IPremiumStoreFxManager>().ToValue(_view.PremiumStoreFxManager).ToSingleton();
			injectionBinder.Bind<PirateKingsClientInputManagerConfiguration>().ToValue(_inputManagerConfig).ToSingleton();

			// Binds the injector itself, so injected classes can add or resolve bindings at
			// runtime.
			injectionBinder.Bind<ICrossContextInjectionBinder>().ToValue(injectionBinder).ToSingleton();

			// The injector creates PopupManager when it is first needed and shares that one
			// instance behind IPopupManager.
			injectionBinder.Bind<IPopupManager>().To<PirateKings.Framework.Services.PopupManager>().ToSingleton();

			injectionBinder.Bind<UGUIInputManager>().ToSingleton();
			// Binding alone would wait until the first injection; GetInstance builds the
			// UGUIInputManager now, during mapBindings.
			injectionBinder.GetInstance<UGUIInputManager>();

			BindLegacyInputManager();

			// Binds whatever each static Instance holds at this moment, so these managers must
			// already exist when the context starts, and a later change to Instance is not seen by
			// injected code.
			injectionBinder.Bind<GUIManager>().ToValue(GUIManager.Instance).ToSingleton();
			injectionBinder.Bind<TransitionManager>().ToValue(TransitionManager.Instance).ToSingleton();
			injectionBinder.Bind<TutorialManager>().ToValue(TutorialManager.Instance).ToSingleton();
			injectionBinder.Bind<InvitePopup>().ToValue(InvitePopup.Instance).ToSingleton();
			injectionBinder.Bind<AudioManager>().ToValue(AudioManager.Instance).ToSingleton();
			injectionBinder.Bind<SlotMachine>().ToValue(SlotMachine.Instance).ToSingleton();

			// The scene's MainMenuController is exposed only through
			// IMainMenuInteractionInterface.
			injectionBinder.Bind<IMainMenuInteractionInterface>().ToValue(_view.MainMenuController).ToSingleton();
			injectionBinder.Bind<ClaimProgressBarPowerupDecorator>().ToSingleton();
			// The scene's TopWoodBarView is bound before TopWoodBar, so it is available if
			// TopWoodBar asks for it when created behind ITopWoodBar.
			injectionBinder.Bind<TopWoodBarView>().ToValue(_view.TopWoodBarView).ToSingleton();
			injectionBinder.Bind<ITopWoodBar>().To<TopWoodBar>().ToSingleton();
			injectionBinder.Bind<OtherPlayerIslandManager>().ToValue(_view.OtherPlayerIslandManager).ToSingleton();
			injectionBinder.Bind<Wheel>().ToValue(Wheel.Instance).ToSingleton();
			injectionBinder.Bind<GameManager>().ToValue(GameManager.Instance).ToSingleton();
			BindCameraService();
		}

		private void BindCameraService()
		{
			// The four cameras go in the order world, GUI, Tk and FX to match the
			// GameCameraService constructor. The service is built once here and bound as a value.
			var cameraService = new GameCameraService(_view.GameWorldCamera, _view.GuiCamera, _view.TkCamera, _view.FxCamera);
			injectionBinder.Bind<IGameCameraService>().ToValue(cameraService).ToSingleton();
		}

		private void RegisterAndBindPowerupsTypes()
		{
			// Reads the stored login response, so login must have completed before this context
			// starts; when powerups_enabled is false, no power-up bindings are made here.
			if (LoginResponseContainer.LoginResponse.Variables.powerups_enabled)
			{
				PowerUpsBinderHelper.BindPowerUpFeature(this, _view);
			}
		}

		private void RegisterAndBindGiftingTypes()
		{
			// Unlike the power-up feature, the gifting helper is always called and receives the
			// flag, so it decides for itself what to bind when gifting is off.
			GiftingBinderHelper.BindGiftingFeature(this, LoginResponseContainer.LoginResponse.Variables.gifting_enabled);
		}

		private void BindLegacyInputManager()
		{
			// One LegacyInputManager is shared behind ILegacyInputManager and is also added to the
			// base context's disposables list.
			injectionBinder.Bind<ILegacyInputManager>().To<LegacyInputManager>().ToSingleton();
			AddToDisposablesList<ILegacyInputManager>();
		}

		private void BindViewToMediators()
		{
			// Each pair tells the mediation binder to attach a mediator of the right-hand type
			// whenever a view of the left-hand type registers in this context.
			mediationBinder.Bind<ClaimProgressBarView>().To<ClaimProgressBarMediator>();
			mediationBinder.Bind<MainMenuView>().To<MainMenuMediator>();
			mediationBinder.Bind<PopupManagerView>().To<PopupManagerMediator>();
			mediationBinder.Bind<ExitApplicationPopupView>().To<ExitApplicationPopupMediator>();
			mediationBinder.Bind<OutOfCashTheftPopupView>().To<OutOfCashTheftPopupMediator>();
			mediationBinder.Bind<PromoPopupView>().To<PromoPopupMediator>();
			mediationBinder.Bind<AvatarEnterNamePopupView>().To<AvatarEnterNamePopupMediator>();
			mediationBinder.Bind<StatisticsPopupView>().To<StatisticsPopupMediator>();
			mediationBinder.Bind<MenuFreeChestVideoButtonView>().To<MenuFreeChestVideoButtonMediator>();
			mediationBinder.Bind<NavFreeChestVideoButtonView>().To<NavFreeChestVideoButtonMediator>();
			mediationBinder.Bind<NoFreeChestVideoPopupView>().To<NoFreeChestVideoPopupMediator>();
			mediationBinder.Bind<FreeChestPopupView>().To<FreeChestPopupMediator>();
			mediationBinder.Bind<MyPirateAvatarsView>().To<MyPirateAvatarsMediator>();
			mediationBinder.Bind<WatchVideoPopupView>().To<WatchVideoPopupMediator>();
			mediationBinder.Bind<CreditsPopupView>().To<CreditsPopupMediator>();
			mediationBinder.Bind<GameIndicatorsView>().To<GameIndicatorsMediator>();
			mediationBinder.Bind<LeaderboardView>().To<LeaderboardMediator>();
			mediationBinder.Bind<PremiumStoreView>().To<PremiumStoreMediator>();
			mediationBinder.Bind<PromotionalNavButtonView>().To<PromotionalNavButtonMediator>();
			mediationBinder.Bind<AutoSpinTutorialPopupView>().To<AutoSpinTutorialPopupMediator>();
			mediationBinder.Bind<FacebookDisconnectPopupView>().To<FacebookDisconnectPopupMediator>();
			mediationBinder.Bind<InviteMatiesPopupView>().To<InviteMatiesPopupMediator>();
			mediationBinder.Bind<InsertFriendCodePopupView>().To<InsertFriendCodePopupMediator>();
			mediationBinder.Bind<FriendsConnectView>().To<FriendsConnectMediator>();
			mediationBinder.Bind<MyMatiesView>().To<MyMatiesMediator>();
			mediationBinder.Bind<AddMatiesView>().To<AddMatiesMediator>();
			mediationBinder.Bind<FriendsConnectorIndicatorView>().To<FriendsConnectorIndicatorMediator>();
			mediationBinder.Bind<PlayerResourcesStatusBarView>().To<PlayerResourcesStatusBarMediator>();
			mediationBinder.Bind<RemoveFriendPopupView>().To<RemoveFriendPopupMediator>();
			mediationBinder.Bind<MatiesRequestsView>().To<MatiesRequestsMediator>();
			ClientABVariables currentClientVariables = LoginResponseContainer.LoginResponse.Variables;
			// The tab view gets a mediator only when both flags are true. For example, if the
			// fourth shield is on but gifting is off, SendFourthShieldTabView stays without a
			// mediator.
			if (currentClientVariables.fourth_shield_enabled && currentClientVariables.gifting_enabled)
			{
				mediationBinder.Bind<SendFourthShieldTabView>().To<SendFourthShieldTabMediator>();
			}
		}

		private void BindSignals()
		{
			// Signals are bound as singletons, so every injection point gets the same instance and
			// a dispatch from one class reaches listeners added by another.
			injectionBinder.Bind<ShareGameSignal>().ToSingleton();
			injectionBinder.Bind<ShowPopupSignal>().ToSingleton();
			injectionBinder.Bind<ClosePopupRequestSignal>().ToSingleton();
			injectionBinder.Bind<ShowTextMessageSignal>().ToSingleton();
			injectionBinder.Bind<PopupClosedSignal>().ToSingleton();
			injectionBinder.Bind<ShowLoaderSignal>().ToSingleton();
			injectionBinder.Bind<ShowBackgroundSignal>().ToSingleton();
			injectionBinder.Bind<HideBackgroundSignal>().ToSingleton();
			injectionBinder.Bind<BackgroundClickedSignal>().ToSingleton();
			injectionBinder.Bind<SideMenuOpenStartSignal>().ToSingleton();
			injectionBinder.Bind<SideMenuClosedSignal>().ToSingleton();
			injectionBinder.Bind<IncentiveClaimButtonClickedSignal>().ToSingleton();
			injectionBinder.Bind<ChestRewardAnimationEndedSignal>().ToSingleton();
			injectionBinder.Bind<ChestRewardAnimationStartedSignal>().ToSingleton();
			injectionBinder.Bind<IncentivePirateAvatarRewardSequenceSignal>().ToSingleton();
			injectionBinder.Bind<UpdateIncetiveRewardSignal>().ToSingleton();
			injectionBinder.Bind<WheelSpinStartSignal>().ToSingleton();
			injectionBinder.Bind<WheelSpinEndSignal>().ToSingleton();
			injectionBinder.Bind<WoodenChestIdleStartSignal>().ToSingleton();
			injectionBinder.Bind<WoodenChestIdleEndSignal>().ToSingleton();
			injectionBinder.Bind<RewardedCoinsHitTopBarSignal>().ToSingleton();
			injectionBinder.Bind<OutOfSpinsTriggerFunnelSignal>().ToSingleton();
			injectionBinder.Bind<PurchaseSpecialOfferBundleSignal>().ToSingleton();
			// Bound again here after UnbindSignals removed it; it is also tied to
			// PlayIncentiveVideoCommand in BindSignalsToCommands.
			injectionBinder.Bind<PlayIncentiveVideoSignal>().ToSingleton();
		}

		private void BindSignalsToCommands()
		{
			// Through the SignalCommandBinder installed in addCoreComponents, dispatching each
			// left-hand signal runs the right-hand command.
			commandBinder.Bind<ShareGameSignal>().To<ShareGameCommand>();
			commandBinder.Bind<CloseApplicationSignal>().To<CloseApplicationCommand>();
			commandBinder.Bind<PromoPopupDataReceivedSignal>().To<PromoPopupDataReceivedCommand>();
			commandBinder.Bind<PromoPopupButtonClickSignal>().To<PromoPopupButtonClickCommand>();
			commandBinder.Bind<ShowPremiumStoreSignal>().To<ShowPremiumStoreCommand>();
			commandBinder.Bind<PlayIncentiveVideoSignal>().To<PlayIncentiveVideoCommand>();
			commandBinder.Bind<UpdateIncetiveRewardSignal>().To<UpdateIncetiveRewardCommand>();
			// Hands the command binder to a helper that adds the out-of-spins bindings partway
			// through this list.
			OutOfSpinsSequenceUtil.OutOfSpinsSequenceBuilder(commandBinder);
			commandBinder.Bind<OpenFriendsConnectSignal>().To<OpenFriendsConnectCommand>();
			commandBinder.Bind<PurchaseSpecialOfferBundleSignal>().To<PurchaseSpecialOfferBundleCommand>();
		}

		#endregion

		protected override void addCoreComponents()
		{
			// The base call runs first so that a default ICommandBinder exists to unbind. It is
			// then replaced, so commandBinder ties commands to signals during mapBindings.
			base.addCoreComponents();
			injectionBinder.Unbind<ICommandBinder>();
			// Bound as a singleton so every lookup of ICommandBinder returns the same binder,
			// which keeps the bindings made in mapBindings.
			injectionBinder.Bind<ICommandBinder>().To<SignalCommandBinder>().ToSingleton();
		}
	}
}
