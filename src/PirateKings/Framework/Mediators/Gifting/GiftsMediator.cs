/*
 * Mediator for the gifts panel; it switches between the send content (Left) and the claim content
 * (Right). Its handlers exist only while the panel is enabled: OnEnabled subscribes to the top
 * wood bar's buttons and ribbon and to the bus request to go to the claim screen, and OnDisabled
 * unsubscribes them. Every open starts on the send side. Each switch hides the current content,
 * swaps it and shows the new one inside a coroutine.
 */
using System.Collections;
using MideRel;
using PirateKings.Assets.Framework.Views.Abstract;
using PirateKings.Assets.Scripts.Framework.Views.Gifting;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Framework.Services;
using PirateKings.Game.Events;
using strange.extensions.mediation.impl;

namespace PirateKings.Framework.Mediators.Gifting
{
    /// <summary>
    /// Drives the gifts panel under the top wood bar: switches between sending (left) and claiming (right) and
    /// closes the panel from the claim side.
    /// </summary>
    public class GiftsMediator : Mediator
    {
        [Inject]
        public GiftsView View { get; set; }

        [Inject]
        public ITopWoodBar TopWoodBar { get; set; }

        [Inject]
        public IGiftingEventBus GiftingEventBus { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        /// <summary>
        /// The side that is shown or being switched to. It is set before the switch animation
        /// starts.
        /// </summary>
        private WoodBarDoableViewType _shownContent = WoodBarDoableViewType.Left;

        public override void OnEnabled()
        {
            base.OnEnabled();
            // Removing before adding keeps a handler from being attached twice when OnEnabled runs
            // again without OnDisabled in between.
            TopWoodBar.WoodbarButtonClicked -= OnWoodBarButtonClicked;
            TopWoodBar.WoodbarButtonClicked += OnWoodBarButtonClicked;
            TopWoodBar.RibbonButtonClicked -= OnRibbonClicked;
            TopWoodBar.RibbonButtonClicked += OnRibbonClicked;
            GiftingEventBus.GiftsSentAndShouldGoToClaimScreen -= GoToClaimScreen;
            GiftingEventBus.GiftsSentAndShouldGoToClaimScreen += GoToClaimScreen;

            AnalyticsManager.LogGiftScreenOpen();
            Debugger.Log("[Gifts] Gifts screen opened");
            _shownContent = WoodBarDoableViewType.Left;
            View.SetContent(_shownContent);
            StartCoroutine(View.ShowContent());
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            TopWoodBar.WoodbarButtonClicked -= OnWoodBarButtonClicked;
            TopWoodBar.RibbonButtonClicked -= OnRibbonClicked;
            GiftingEventBus.GiftsSentAndShouldGoToClaimScreen -= GoToClaimScreen;
        }

        private void OnWoodBarButtonClicked(int buttonId)
        {
            // Button 0 selects the send side; any other id selects the claim side.
            Switch(buttonId == 0 ? WoodBarDoableViewType.Left : WoodBarDoableViewType.Right);
        }

        private void GoToClaimScreen()
        {
            Switch(WoodBarDoableViewType.Right);
        }

        private void Switch(WoodBarDoableViewType content)
        {
            // Requests for the side already shown are ignored. Requests while the object is
            // inactive are ignored too, because Unity cannot start a coroutine on an inactive
            // object.
            if (content == _shownContent || !gameObject.activeInHierarchy)
            {
                return;
            }
            _shownContent = content;
            StartCoroutine(SwitchContent(content));
        }

        private IEnumerator SwitchContent(WoodBarDoableViewType content)
        {
            // The hide finishes before the content is swapped, so the change happens while the
            // content is out of sight.
            yield return View.HideContent();
            View.SetContent(content);
            Debugger.Log("[Gifts] Showing " + (content == WoodBarDoableViewType.Left ? View.LeftButtonText : View.RightButtonText));
            yield return View.ShowContent();
        }

        /// <summary>The send side closes itself (SendGiftsMediator); the claim side closes the whole panel.</summary>
        private void OnRibbonClicked()
        {
            // Only the claim side reacts to the ribbon here.
            if (_shownContent != WoodBarDoableViewType.Right)
            {
                return;
            }
            // Reported first, so listeners such as the claim list can close their views.
            GiftingEventBus.ReportGiftsScreenClosed();
            AnalyticsManager.LogGiftScreenClose();
            // The wood bar close runs on the coroutine service, not on this object, so it keeps
            // running if this panel is deactivated. The content hide runs here at the same time.
            CoroutineService.StartCoroutine(TopWoodBar.Close());
            StartCoroutine(View.HideContent());
        }
    }
}
