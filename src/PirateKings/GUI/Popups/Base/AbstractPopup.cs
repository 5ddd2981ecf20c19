/*
 * Base for popups that close on the Android back event: Start subscribes Close to it, and
 * OnDestroy unsubscribes and raises OnDestroyed with true. Close destroys the game object and
 * returns true to report the event handled.
 */
using System;
using MideRel;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.GUI.Popups.Base
{
    public abstract class AbstractPopup : MonoBehaviour
    {
        public abstract void Show(object data);

        public event Action<bool> OnDestroyed;

        private AndroidInputManager AndroidInput
        {
            get { return JellyServiceLocator.AndroidInput; }
        }

        public virtual void Start()
        {
            RegisterToOnBackClicked();
        }

        protected virtual bool Close()
        {
            Destroy(gameObject);

            return true;
        }

        protected virtual void OnDestroy()
        {
            UnRegisterFromOnBackClicked();

            InvokeOnDestroyed(closeUguiDarkBackground: true);
        }

        /// <summary>
        /// Subclasses can raise OnDestroyed themselves with false to keep the dark background open.
        /// </summary>
        protected void InvokeOnDestroyed(bool closeUguiDarkBackground)
        {
            OnDestroyed.SafeInvoke(closeUguiDarkBackground);
        }

        protected void RegisterToOnBackClicked()
        {
            AndroidInput.OnClosePopup += Close;
        }

        protected void UnRegisterFromOnBackClicked()
        {
            AndroidInput.OnClosePopup -= Close;
        }
    }
}
