/*
 * Shows the game statistics popup. Initialize hooks the view's close button and passes the popup
 * data's GameStatistics to the view, and Remove unhooks the button. Both the close button and an
 * external close request close the view through CloseButtonClick.
 */
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Views;
using UnityEngine;
using UnityEngine.Events;

namespace PirateKings.Framework.Mediators
{
	public class StatisticsPopupMediator : BasePopupMediator<GameStatisticsData>
	{
		#region Injections

		[Inject]
		public StatisticsPopupView View { get; set; }

		#endregion Injections

		#region IMediator Implementation

		protected override void Initialize()
		{
			SubscribeOnViewEvents();
			View.ApplyStatistics(PopupData.GameStatistics);
		}

		protected override void Remove()
		{
			UnsubscribeFromViewEvents();
		}

		#endregion IMediator Implementation

		#region Event Subscription

		private void SubscribeOnViewEvents()
		{
			View.CloseClicked -= CloseButtonClick;
			// Remove-then-add keeps a repeated subscribe from attaching the handler twice.
			View.CloseClicked += CloseButtonClick;
		}

		private void UnsubscribeFromViewEvents()
		{
			View.CloseClicked -= CloseButtonClick;
		}

		#endregion Event Subscription

		#region View Events

		protected override void ClosePopupRequested()
		{
			CloseButtonClick();
		}

		private void CloseButtonClick()
		{
			CloseView(View);
		}

		#endregion View Events
	}
}
