/*
 * Registers gifting. The bootstrap method binds the cross-context gift data manager, and
 * BindGiftingFeature wires gifting commands, services, mediators and disposal into a context.
 */
using PirateKings.Framework.Commands.Gifting;
using PirateKings.Framework.Mediators.Gifting;
using PirateKings.Framework.Signals.Gifting;
using PirateKings.Framework.Signals.Popups;
using PirateKings.Framework.Views.Gifting;
using PirateKings.Game.Events;
using PirateKings.Assets.Scripts.Framework.Mediators.Gifting;
using PirateKings.Assets.Scripts.Framework.Views.Gifting;
using PirateKings.Managers.Gifting;
using PirateKings.Assets.Scripts.GUI.TopWoodBar.Gifts;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Assets.Scripts.Framework.Mediators.Popups;

namespace PirateKings.Framework.BinderHelpers
{
	public static class GiftingBinderHelper
	{
		public static void BindBootstraperGiftsFeature(BaseMvcsContext context)
		{
			context.InjectionBinder.RegisterCrossContextSingleton<GiftDataManager>();
		}

		public static void BindGiftingFeature(BaseMvcsContext context, bool giftingEnabled)
		{
			// When disabled, the open signal is still bound but with no command, so dispatching it
			// runs nothing. Everything below the return is then skipped, leaving claim,
			// send-shield, services and mediators unbound.
			if (giftingEnabled)
			{
				context.CommandBinder.Bind<OpenGiftingViewSignal>().To<OpenGiftingViewCommand>();
			}
			else
			{
				context.CommandBinder.Bind<OpenGiftingViewSignal>();
			}

			if (!giftingEnabled)
			{
				return;
			}

			context.CommandBinder.Bind<ClaimGiftSignal>().To<ClaimGiftCommand>();
			context.InjectionBinder.Bind<IGiftingEventBus>().To<GiftingEventBus>().ToSingleton();
			context.InjectionBinder.Bind<IGiftingManager>().To<GiftingManager>().ToSingleton();
			context.MediationBinder.Bind<GiftingIndicatorView>().To<GiftingIndicatorMediator>();
			context.MediationBinder.Bind<GiftsView>().To<GiftsMediator>();
			context.mediationBinder.Bind<SendGiftsView>().To<SendGiftsMediator>();
			context.MediationBinder.Bind<ClaimGiftsView>().To<ClaimGiftsMediator>();
			context.MediationBinder.Bind<GiftForClaimView>().To<GiftForClaimMediator>();
			// Bound without ToSingleton, so each injection gets its own loader.
			context.injectionBinder.Bind<GiftBoxImageLoader>().To<GiftBoxImageLoader>();
			// Lets BaseMvcsContext dispose the gifting manager singleton when the context is
			// removed.
			context.AddToDisposablesList<IGiftingManager>();

			context.MediationBinder.Bind<SendShieldToFriendView>().To<SendShieldToFriendMediator>();
			context.CommandBinder.Bind<SendFourthShieldSignal>().To<SendFourthShieldCommand>();
		}
	}
}
