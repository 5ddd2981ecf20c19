using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PirateKings.UGUi
{
    /// <summary>
    /// An on/off switch of the UI (e.g. auto-spin in the settings): holds its state and whether it can
    /// be used. A tap flips it where it can be used and reports the new state to its listeners (the
    /// scene joins its owner's handler); its alpha only dims it on screen.
    /// </summary>
    public class ToggleOnOff : MonoBehaviour, IPointerClickHandler
    {
        public Toggle.ToggleEvent onValueChanged { get; } = new Toggle.ToggleEvent();

        private bool _isOn;
        private bool _isInteractable = true;

        public void SetToggleState(bool isOn)
        {
            _isOn = isOn;
        }

        public void SetInteractable(bool isInteractable)
        {
            _isInteractable = isInteractable;
        }

        public void SetAlpha(float alpha)
        {
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!_isInteractable)
            {
                return;
            }

            SetToggleState(!_isOn);
            onValueChanged.Invoke(_isOn);
        }
    }
}
