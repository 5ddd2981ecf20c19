/*
 * The payload carries a single callback to the first-time avatar popup. Show must run first: it
 * casts the data to the payload and makes the popup modal. Claiming, or a close request, invokes
 * the callback through SafeInvoke, clears the modal and destroys the popup. Data of another type
 * makes the cast throw. If the payload is null at claim time, reading Callback throws.
 */
using System;
using MideRel;
using MideRel.Extensions;
using PirateKings.GUI.Popups.Base;
using UnityEngine;

namespace PirateKings.GUI.Popups
{
    public class FirstTimeAvatarPayload
    {
        public FirstTimeAvatarPayload(Action callback)
        {
            Callback = callback;
        }

        public Action Callback { get; private set; }
    }

    public class FirstTimeAvatarPopup : AbstractPopup
    {
        #region Fields

        private FirstTimeAvatarPayload _firstTimeAvatarPayload;
        
        #endregion

        #region Public Actions

        public override void Show(object data)
        {
            _firstTimeAvatarPayload = (FirstTimeAvatarPayload) data;
            JellyServiceLocator.InputManager.SetModal(gameObject);
        }

        public void ButtonGuiClaim()
        {
            _firstTimeAvatarPayload.Callback.SafeInvoke();
            // The payload is dropped before Destroy, so the popup holds no reference to the
            // callback once it is gone.
            _firstTimeAvatarPayload = null;
            JellyServiceLocator.InputManager.ClearModal();
            Destroy(gameObject);
        }

        #endregion

        #region Internal Action

        /// <summary>
        /// A close request is handled exactly like pressing Claim and is always reported as
        /// handled.
        /// </summary>
        protected override bool Close()
        {
            ButtonGuiClaim();
            return true;
        }

        #endregion
    }
}
