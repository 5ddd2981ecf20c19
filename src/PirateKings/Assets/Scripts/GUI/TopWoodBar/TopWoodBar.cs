/*
 * Controls the top wood bar through the states Closed, Opening, Open, Closing and back to Closed.
 * Every state is set through ViewState, so ViewStateChanged fires on each step. Show starts only
 * from Closed and runs the view's show animation on the coroutine service. Close is a coroutine
 * the caller has to run, and it acts only from Open. Calls made during a transition are therefore
 * ignored, not queued. The view's ribbon and wood-bar button clicks are re-raised as this object's
 * own events.
 */
using System;
using System.Collections;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.Views.TopWoodBar;
using PirateKings.Framework.Services;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    /// <summary>
    /// Drives the scene's TopWoodBarView: one panel at a time, a show while closed and a close while
    /// open, with the view state reported on each step.
    /// </summary>
    public class TopWoodBar : ITopWoodBar
    {
        private TopWoodBarViewState _viewState;

        [Inject]
        public TopWoodBarView View { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        public event Action RibbonButtonClicked;

        public event Action<int> WoodbarButtonClicked;

        public event Action<TopWoodBarViewState> ViewStateChanged;

        public TopWoodBarViewState ViewState
        {
            get { return _viewState; }
            private set
            {
                _viewState = value;
                ViewStateChanged.SafeInvoke(value);
            }
        }

        public bool IsOpen
        {
            // True during Opening and Closing as well, not only when fully open.
            get { return ViewState != TopWoodBarViewState.Closed; }
        }

        public ShopTimer ShopTimer
        {
            get { return View.ShopTimer; }
        }

        [PostConstruct]
        public void PostConstruct()
        {
            // Hooked in PostConstruct because View is injected only after construction; these
            // lambdas are never unhooked.
            View.RibbonClicked += () => RibbonButtonClicked.SafeInvoke();
            View.WoodBarButtonClicked += index => WoodbarButtonClicked.SafeInvoke(index);
        }

        public void Show(TopWoodBarContentType contentType, string showTrigger = "", object data = null)
        {
            // Ignored while opening, open or closing, so a second Show never restarts the
            // animation.
            if (ViewState != TopWoodBarViewState.Closed)
            {
                return;
            }

            // Runs on the coroutine service, so Show returns at once and the bar is still Opening
            // at that point.
            CoroutineService.StartCoroutine(ShowInternal(contentType, showTrigger, data));
        }

        public IEnumerator Close(string closeTrigger = "")
        {
            // A Close that arrives while the bar is still Opening does nothing, and the bar then
            // ends up Open.
            if (ViewState != TopWoodBarViewState.Open)
            {
                yield break;
            }

            ViewState = TopWoodBarViewState.Closing;
            yield return View.HideTopBar();
            ViewState = TopWoodBarViewState.Closed;
            UnityEngine.Debug.Log("Top wood bar closed");
        }

        public void SetRibbonState(TopWoodBarRibbonState state)
        {
            View.SetRibbonState(state);
        }

        public void SetAllToggleButtonsOff()
        {
            View.SetAllTogglesOff();
        }

        private IEnumerator ShowInternal(TopWoodBarContentType contentType, string showTrigger, object data)
        {
            // Set before the animation starts, so a Show arriving mid-animation already sees the
            // bar as busy.
            ViewState = TopWoodBarViewState.Opening;
            UnityEngine.Debug.Log("Top wood bar opens: " + contentType);
            yield return View.ShowTopBar(contentType, showTrigger, data);
            ViewState = TopWoodBarViewState.Open;
        }
    }
}
