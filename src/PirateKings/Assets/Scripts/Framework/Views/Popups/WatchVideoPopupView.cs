using MideRel.Extensions;
using PirateKings.Framework.Views;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.Framework.Views.Popups
{
    /// <summary>
    /// The out-of-spins offer to watch a video for a reward: a watch button (off while a video is
    /// being requested) and a close button.
    /// </summary>
    public class WatchVideoPopupView : BasePopupView
    {
        [SerializeField]
        private UnityEngine.UI.Button _watchVideoButton;

        public event System.Action WatchVideoButtonClicked;
        public event System.Action CloseButtonClicked;

        protected override void Start()
        {
            base.Start();
            Debugger.Log("Out of spins: watch a video for a free reward? [Watch] [Close]");
            ReportPopupShown();
        }

        public void SetWatchButtonActiveState(bool isActive)
        {
            if (_watchVideoButton != null)
            {
                _watchVideoButton.interactable = isActive;
            }
        }

        /// <summary>
        /// Wired to the watch button.
        /// </summary>
        public void OnWatchVideoButtonClick()
        {
            WatchVideoButtonClicked.SafeInvoke();
        }

        /// <summary>
        /// Wired to the close button.
        /// </summary>
        public void OnCloseButtonClick()
        {
            CloseButtonClicked.SafeInvoke();
        }
    }
}
