/*
 * Connects popup signals to PopupManagerView and tracks shown popups in a stack whose top is the
 * most recently shown. A show request is skipped when that name is already shown and its
 * PopupExistsBehaviour is DoNothing. Otherwise the manager shows the requested background, the
 * Android back handler is registered, and the prefab is instantiated under its layer and pushed. A
 * close signal pops the top entry, then redisplays the new top's background, or hides the
 * background and drops the back handler when the stack is empty. Loader, background,
 * background-click and timed text message signals are relayed to the view or back out as signals.
 */
using System.Collections.Generic;
using MideRel;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Popups;
using PirateKings.GUI.Darkbackground;
using strange.extensions.mediation.impl;
using UnityEngine;
using BackgroundType = PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds.BackgroundType;

namespace PirateKings.Framework.Views
{
    public class PopupManagerMediator : Mediator
    {
        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        [Inject]
        public ShowPopupSignal ShowPopupSignal { get; set; }

        [Inject]
        public PopupClosedSignal PopupClosedSignal { get; set; }

        [Inject]
        public ShowLoaderSignal ShowLoaderSignal { get; set; }

        [Inject]
        public ShowBackgroundSignal ShowBackgroundSignal { get; set; }

        [Inject]
        public HideBackgroundSignal HideBackgroundSignal { get; set; }

        [Inject]
        public PopupManagerView View { get; set; }

        [Inject]
        public BackgroundClickedSignal BackgroundClickedSignal { get; set; }

        [Inject]
        public IPopupManager PopupManager { get; set; }

        [Inject]
        public ShowTextMessageSignal ShowTextMessageSignal { get; set; }

        [Inject]
        public AndroidInputManager AndroidInputManager { get; set; }

        private const float DEFAULT_SHOW_MESSAGE_DELAY = 3.0f;
        /// <summary>
        /// Pairs a shown popup's name with its original request, whose PopupData supplies the
        /// background settings restored when this entry is on top again, and with the instantiated
        /// object.
        /// </summary>
        private class ShownPopupQueueItem
        {
            public ShownPopupQueueItem(PopupNamesType name, ShowPopupRequest sourceRequest, GameObject popupGameObject)
            {
                PopupName = name;
                SourceRequest = sourceRequest;
                PopupGameObject = popupGameObject;
            }

            public PopupNamesType PopupName { get; private set; }
            public ShowPopupRequest SourceRequest { get; private set; }
            public GameObject PopupGameObject { get; private set; }
        }


        /// <summary>
        /// The closed popup's name is not compared with the top: each close signal pops whatever
        /// entry was pushed last.
        /// </summary>
        private Stack<ShownPopupQueueItem> _layeredPopupsStack;

        public override void OnRegister ()
        {
            _layeredPopupsStack = new Stack<ShownPopupQueueItem>();
            View.BackgroundClicked -= OnBackgroundClicked;
            View.BackgroundClicked += OnBackgroundClicked;

            ShowPopupSignal.AddListener(OnPopupRequestReceived);
            PopupClosedSignal.AddListener(OnPopupClosed);
            ShowLoaderSignal.AddListener(OnLoaderRequested);
            ShowBackgroundSignal.AddListener(OnBackgroundRequestReceived);
            HideBackgroundSignal.AddListener (OnHideBackgroundSignalReceived);

            ShowTextMessageSignal.AddListener (OnShowTextMessageRequested);
        }

        public override void OnRemove ()
        {
            View.BackgroundClicked -= OnBackgroundClicked;
            ShowPopupSignal.RemoveListener(OnPopupRequestReceived);
            PopupClosedSignal.RemoveListener(OnPopupClosed);
            ShowLoaderSignal.RemoveListener(OnLoaderRequested);
            ShowBackgroundSignal.RemoveListener(OnBackgroundRequestReceived);
            HideBackgroundSignal.RemoveListener (OnHideBackgroundSignalReceived);

            ShowTextMessageSignal.RemoveListener (OnShowTextMessageRequested);
        }

        private void OnPopupClosed(PopupNamesType closedPopup)
        {
            // Stack.Pop throws on an empty stack, so every close signal must follow a matching
            // push.
            _layeredPopupsStack.Pop();

            // The back-button handler is dropped once no popup remains and re-added when another
            // popup is shown.
            if (_layeredPopupsStack.Count == 0)
            {
                AndroidInputManager.OnClosePopup -= AndroidInputManagerOnClosePopup;
            }
                
            if (_layeredPopupsStack.Count > 0)
            {
                ShownPopupQueueItem item = _layeredPopupsStack.Peek();
                PopupData popupData = item.SourceRequest.PopupData;
                View.DisplayBackground(popupData.RequestedBackground, popupData.DontWaitForPreviousBackgroundHide, popupData.IsFxPopup, true);
            }
            else
            {
                View.HideBackground();
            }
        }

        private void OnPopupRequestReceived(ShowPopupRequest request)
        {
            bool isPopupPresent = IsPopupPresentInShownQueue(request.PopupData.PopupName);

            // A popup already on the stack with any behaviour other than DoNothing falls through,
            // and another instance is pushed on top.
            if (isPopupPresent)
            {
                PopupExistsBehaviour behaviour = request.PopupData.PopupExistsBehaviour;

                if (behaviour == PopupExistsBehaviour.DoNothing)
                {
                    return;
                }
            }
            
            PopupManager.ShowBackground(request.PopupData.RequestedBackground,
                                        request.PopupData.DontWaitForPreviousBackgroundHide,
                                        request.PopupData.IsFxPopup);

            // Remove-then-add keeps a single back handler no matter how many popups are stacked.
            AndroidInputManager.OnClosePopup -= AndroidInputManagerOnClosePopup;
            AndroidInputManager.OnClosePopup += AndroidInputManagerOnClosePopup;

            ShownPopupQueueItem item = CreateShownItem(request);
            _layeredPopupsStack.Push(item);
        }

        private void OnLoaderRequested(bool show)
        {
            if(show)
            { View.ShowLoader(); }
            else
            { View.HideLoader(); }
         }

        private void OnBackgroundRequestReceived(BackgroundType backgroundName, bool dontWaitForPreviousBackgroundHide, bool isFxBackground)
        {
            View.DisplayBackground(backgroundName, dontWaitForPreviousBackgroundHide, isFxBackground, false);
        }

        private void OnHideBackgroundSignalReceived()
        {
            View.HideBackground();
        }

        private void OnShowTextMessageRequested(string message, bool disableInput, float delay)
        {
            // A zero or negative delay falls back to the 3 second default.
            if (delay <= 0.0f)
            {
                delay = DEFAULT_SHOW_MESSAGE_DELAY;
            }

            // A message that arrives while another is visible is dropped rather than queued.
            if (View.IsTextMessageVisible)
            {
                return;
            }
            
            View.ShowTextMessage(message);

            // The message is hidden by a callback run after delay seconds; for example, a
            // requested delay of 0 hides it after 3 seconds.
            CoroutineService.WaitFor(
                () => 
                { View.HideTextMessage(); },
                delay);
        }

        private bool AndroidInputManagerOnClosePopup()
        {
            // A back press asks PopupManager to close only the top popup. The handler is
            // registered only while the stack is non-empty, so Peek has an entry to return.
            ShownPopupQueueItem item = _layeredPopupsStack.Peek();
            PopupManager.RequestPopupClose(item.PopupName);
            return true;
        }

        private void OnBackgroundClicked(BackgroundType backgroundType)
        {
            BackgroundClickedSignal.Dispatch(backgroundType);
        }

        private ShownPopupQueueItem CreateShownItem(ShowPopupRequest request)
        {
            PopupNamesType popupType = request.PopupName;
            PopupNameTypeToPrefab data = View.GetPopupIntantiateData(popupType);
            // SetParent with worldPositionStays set to false keeps the prefab's local transform
            // values under the popup layer instead of its world position.
            GameObject popupGameObject = (GameObject)GameObject.Instantiate(data.PrefabObject);
            popupGameObject.transform.SetParent(data.PopupLayer, false);

            ShownPopupQueueItem item = new ShownPopupQueueItem(popupType, request, popupGameObject);
            return item;
        }

        private bool IsPopupPresentInShownQueue(PopupNamesType popupName)
        {
            bool present = false;
            
            // Stack enumeration runs from the newest entry to the oldest and stops at the first
            // matching name.
            foreach (ShownPopupQueueItem item in _layeredPopupsStack)
            {
                if(item.PopupName == popupName)
                {
                    present = true;
                    break;
                }
            }

            return present;
        }

      
    } 
}
