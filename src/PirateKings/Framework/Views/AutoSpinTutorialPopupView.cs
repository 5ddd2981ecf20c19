/*
 * A tutorial popup that shows one of two content panels, depending on whether the feature is off
 * or on, and writes the ignition time as plain seconds. Close reports through the base
 * CloseClicked event, and the got-it button raises GotItButtonClick.
 */
using System;
using MideRel.Extensions;
using PirateKings.Framework;
using PirateKings.Framework.Views;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
    public class AutoSpinTutorialPopupView : BasePopupView
    {
        [SerializeField]
        private GameObject _featureOffContent;
        [SerializeField]
        private GameObject _featureOnContent;
        [SerializeField]
        private Text _featureOnSecondsCountText;
        [SerializeField]
        private Text _featureOffSecondsCountText;
        [SerializeField]
        private Text _unlockMessageText;


        public event System.Action GotItButtonClick;

        public void OnClosePopupButtonClick()
        {
            ReportCloseClicked();
        }

        public void GotItButtonClicked()
        {
            GotItButtonClick.SafeInvoke();
        }

        public void SwitchToFeatureOffView(string unlockMessage, int ignitionTime)
        {
            // After either switch exactly one panel is active; for example,
            // SwitchToFeatureOffView(msg, 30) shows the off panel with "30" and the unlock
            // message.
            _featureOffContent.SetActive(true);
            _featureOnContent.SetActive(false);
            
            _featureOffSecondsCountText.text = ignitionTime.ToString();
            _unlockMessageText.text = unlockMessage;
        }

        public void SwitchToFeatureOnView(int ignitionTime)
        {
            _featureOffContent.SetActive(false);
            _featureOnContent.SetActive(true);
            // Only the seconds text is set here; the unlock message stays on the hidden off panel.
            _featureOnSecondsCountText.text = ignitionTime.ToString();
        }
    }
}
