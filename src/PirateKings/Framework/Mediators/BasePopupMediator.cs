using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Signals.Popups;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Mediators
{
    /// <summary>
    /// Base of the strange popups' mediators: gets the popup's data injected, answers close requests
    /// for its popup name and, on CloseView, destroys the popup and reports it closed.
    /// </summary>
    public abstract class BasePopupMediator<TData> : Mediator where TData : PopupData
    {
        [Inject]
        public TData PopupData { get; set; }

        [Inject]
        public ClosePopupRequestSignal ClosePopupRequestSignal { get; set; }

        [Inject]
        public PopupClosedSignal PopupClosedSignal { get; set; }

        private bool _isClosed;

        public override void OnRegister()
        {
            base.OnRegister();
            ClosePopupRequestSignal.AddListener(OnClosePopupRequest);
            Initialize();
        }

        public override void OnRemove()
        {
            ClosePopupRequestSignal.RemoveListener(OnClosePopupRequest);
            Remove();
            base.OnRemove();
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void Remove()
        {
        }

        /// <summary>
        /// A close request for this popup; by default the popup closes at once.
        /// </summary>
        protected virtual void ClosePopupRequested()
        {
            CloseView(GetComponent<View>());
        }

        protected void CloseView(View view)
        {
            if (_isClosed)
            {
                return;
            }

            _isClosed = true;
            UnityEngine.Debug.Log("Popup closed: " + PopupData.PopupName);
            if (view != null)
            {
                Destroy(view.gameObject);
            }

            PopupClosedSignal.Dispatch(PopupData.PopupName);
        }

        private void OnClosePopupRequest(PopupNamesType popupName)
        {
            if (!_isClosed && popupName == PopupData.PopupName)
            {
                ClosePopupRequested();
            }
        }
    }
}
