/*
 * Runs the friends panel under the top wood bar while the panel is enabled. Each enable subscribes
 * to the bar's ribbon and button events and to the event bus's add-matie click, resets to the left
 * content and animates it in; disabling unsubscribes. Wood-bar buttons switch between left and
 * right content with a hide-then-show animation. The ribbon or an add-matie click closes both the
 * bar and the panel. _shownContent is the only state, and it is reset to the left side on every
 * enable.
 */
using System.Collections;
using MideRel;
using PirateKings.Assets.Framework.Views.Abstract;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Framework.Services;
using PirateKings.Framework.Views.FriendsConnect;
using PirateKings.Managers.Friends;
using strange.extensions.mediation.impl;

namespace PirateKings.Framework.Mediators.FriendsConnect
{
    /// <summary>
    /// Drives the friends panel under the top wood bar: "MATIES" on the left button, "REQUESTS" on the right.
    /// </summary>
    public class FriendsConnectMediator : Mediator
    {
        [Inject]
        public FriendsConnectView View { get; set; }

        [Inject]
        public ITopWoodBar TopWoodBar { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        private WoodBarDoableViewType _shownContent = WoodBarDoableViewType.Left;

        public override void OnEnabled()
        {
            base.OnEnabled();
            // Removed before added, so enabling twice without a disable still leaves one
            // subscription each.
            TopWoodBar.RibbonButtonClicked -= Close;
            TopWoodBar.RibbonButtonClicked += Close;
            TopWoodBar.WoodbarButtonClicked -= OnWoodBarButtonClicked;
            TopWoodBar.WoodbarButtonClicked += OnWoodBarButtonClicked;
            JellyServiceLocator.GameplayEventBus.AddMatieClicked -= Close;
            JellyServiceLocator.GameplayEventBus.AddMatieClicked += Close;

            Debugger.Log(string.Format("[Maties] Friends screen opened from '{0}', {1} maties", View.OpeningSource, FriendsManager.FriendsCount));
            _shownContent = WoodBarDoableViewType.Left;
            View.SetContent(_shownContent);
            StartCoroutine(View.ShowContent());
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            TopWoodBar.RibbonButtonClicked -= Close;
            TopWoodBar.WoodbarButtonClicked -= OnWoodBarButtonClicked;
            JellyServiceLocator.GameplayEventBus.AddMatieClicked -= Close;
        }

        private void OnWoodBarButtonClicked(int buttonId)
        {
            // Only button 0 maps to Left; any other id, e.g. 1 or 2, shows the right content.
            var content = buttonId == 0 ? WoodBarDoableViewType.Left : WoodBarDoableViewType.Right;
            if (content == _shownContent)
            {
                return;
            }
            // Updated before the animation starts, so a second click for the same side while it
            // runs is ignored.
            _shownContent = content;
            StartCoroutine(SwitchContent(content));
        }

        private IEnumerator SwitchContent(WoodBarDoableViewType content)
        {
            yield return View.HideContent();
            View.SetContent(content);
            Debugger.Log("[Maties] Showing " + (content == WoodBarDoableViewType.Left ? View.LeftButtonText : View.RightButtonText));
            yield return View.ShowContent();
        }

        private void Close()
        {
            // Logged on every close, with the current matey count.
            AnalyticsManager.LogMyMatiesClosed(FriendsManager.FriendsCount);
            // Runs on the coroutine service rather than this mediator, so the bar keeps closing
            // even if this object is deactivated.
            CoroutineService.StartCoroutine(TopWoodBar.Close());
            // Unity can't start a coroutine on an inactive object, so the content hide is skipped
            // when the panel is already hidden.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(View.HideContent());
            }
        }
    }
}
