using strange.extensions.command.api;

namespace PirateKings.Assets.Scripts.Framework.Contexts.Util
{
	/// <summary>
	/// Wires the out-of-spins funnel: the offer popup, then a video, Facebook connect and invite
	/// offers, each waiting for its popup to close; the end command frees the funnel's input lock.
	/// A step that fails (a purchase, a watched video) ends the funnel early.
	/// </summary>
	public static class OutOfSpinsSequenceUtil
	{
		public static void OutOfSpinsSequenceBuilder(ICommandBinder commandBinder)
		{
			commandBinder.Bind<OutOfSpinsTriggerFunnelSignal>()
				.To<OutOfSpinsPopupCommand>()
				.To<WatchVideoPopupCommand>()
				.To<FacebookConnectPopupCommand>()
				.To<InviteFriendPopupCommand>()
				.To<OutofSpinsFunnelEndCommand>()
				.InSequence();
		}
	}
}
