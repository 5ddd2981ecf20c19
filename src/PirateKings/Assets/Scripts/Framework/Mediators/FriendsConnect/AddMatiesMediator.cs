/*
 * Mediator of an add-maties button. On a click it reports the click on the gameplay event bus,
 * opens the invite maties popup and logs an analytics event that names the screen the button sits
 * in. OnRegister subscribes to the view's ButtonClicked and OnRemove unsubscribes, so clicks are
 * handled only while the mediator is registered.
 */
using PirateKings.Framework.DataTypes;
using MideRel;
using PirateKings.Assets.Scripts.Framework.Views.Gifting;
using PirateKings.Assets.Scripts.Framework.Views.Leaderboard;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Framework.Services;
using PirateKings.Framework.Views.FriendsConnect;
using PirateKings.Managers.Analytics;
using strange.extensions.mediation.impl;

namespace PirateKings.Assets.Scripts.Framework.Mediators.FriendsConnect
{
    /// <summary>
    /// The "add maties" button found in the leaderboard, gifting and shield screens: it tells the open screen to
    /// close (AddMatieClicked) and opens the invite maties popup.
    /// </summary>
    public class AddMatiesMediator : Mediator
    {
        [Inject]
        public AddMatiesView View { get; set; }

        [Inject]
        public IPopupManager PopupManager { get; set; }

        public override void OnRegister()
        {
            base.OnRegister();
            View.ButtonClicked += OnButtonClicked;
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.ButtonClicked -= OnButtonClicked;
        }

        private void OnButtonClicked()
        {
            var source = GetSource();
            Debugger.Log("[Maties] Add maties clicked in " + source);
            JellyServiceLocator.GameplayEventBus.ReportAddMatieClicked();
            PopupManager.ShowPopup(PopupNamesType.InviteMaties);
            AnalyticsManager.LogMatiesInviteScreenOpen(source);
        }

        /// <summary>
        /// Finds the screen by searching this object and its parents for known view components in a
        /// fixed order, and the first match wins. A button nested in both a LeaderboardView and a
        /// GiftsView therefore reports Leaderboard, and a button in none of them reports Icon.
        /// </summary>
        private InviteMatiesSource GetSource()
        {
            if (GetComponentInParent<LeaderboardView>() != null)
            {
                return InviteMatiesSource.Leaderboard;
            }
            if (GetComponentInParent<GiftsView>() != null)
            {
                return InviteMatiesSource.Gifting;
            }
            if (GetComponentInParent<SendShieldToFriendView>() != null)
            {
                return InviteMatiesSource.FourthShield;
            }
            if (GetComponentInParent<MyMatiesView>() != null)
            {
                return InviteMatiesSource.MyMaties;
            }
            return InviteMatiesSource.Icon;
        }
    }
}
