/*
 * Registers the powerup feature in a gameplay context: services, mediators for the powerup views,
 * the buy-button signal and its command, then the powerup manager. The FX manager and icon data
 * are bound as values taken from the context view, so every injection gets that same object. The
 * event bus and manager are singletons created by the binder.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Framework;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Services;
using PirateKings.Framework.Views;
using PirateKings.Game.Events;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Assets.Scripts.Framework.Views.Powerups;
using PirateKings.Assets.Scripts.Framework.Mediators.Popups;
using PirateKings.Assets.Scripts.Framework.Mediators.Powerups;
using PirateKings.Assets.Scripts.Framework.Commands.Powerups;

namespace PirateKings.Assets.Scripts.Framework.Contexts.BinderHelpers
{
	public static class PowerUpsBinderHelper
	{
		public static void BindPowerUpFeature(BaseMvcsContext context, GameplayContextView view)
		{
			context.injectionBinder.Bind<PowerupFxManager>().ToValue(view.PowerupFxManager).ToSingleton();
			context.injectionBinder.Bind<IPowerupsEventBus>().To<PowerupsEventBus>().ToSingleton();
			context.injectionBinder.Bind<PowerupIconsData>().ToValue(new PowerupIconsData(view.PowerupSpritesConfig)).ToSingleton();
			context.mediationBinder.Bind<PowerupsIndicatorView>().To<PowerupsIndicatorMediator>();
			context.mediationBinder.Bind<PowerupStoreView>().To<PowerupStoreMediator>();
			context.mediationBinder.Bind<PowerupStoreItemView>().To<PowerupStoreItemMediator>();
			context.mediationBinder.Bind<BuyFasterMinersPowerupPopupView>().To<BuyFasterMinersPowerupPopupMediator>();
			// The signal is bound as a singleton so every mediator that injects it dispatches the
			// same instance. The command binding then runs a new BuyPowerupCommand on each
			// dispatch.
			context.injectionBinder.Bind<BuyPowerupButtonClickSignal>().ToSingleton();
			context.commandBinder.Bind<BuyPowerupButtonClickSignal>().To<BuyPowerupCommand>();
			RegisterPowerupsManager(context);
		}

		private static void RegisterPowerupsManager(BaseMvcsContext context)
		{
			context.injectionBinder.Bind<IPowerupManager>().To<PowerupManager>().ToSingleton();
			// Registered for disposal, so the manager singleton is resolved and disposed when this
			// context is removed.
			context.AddToDisposablesList<IPowerupManager>();
		}
	}
}
