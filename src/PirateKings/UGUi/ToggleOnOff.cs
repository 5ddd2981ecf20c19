using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PirateKings.UGUi
{
    /// <summary>
    /// An on/off switch of the UI (e.g. auto-spin in the settings): holds its state, whether it can
    /// be used and its alpha. A tap flips it where it can be used and reports the new state to its
    /// listeners (the scene joins its owner's handler).
    /// </summary>
    public class ToggleOnOff : MonoBehaviour, IPointerClickHandler
    {
        public Toggle.ToggleEvent onValueChanged { get; } = new Toggle.ToggleEvent();

        public bool IsOn { get; private set; }
        public bool IsInteractable { get; private set; } = true;
        public float Alpha { get; private set; } = 1f;

        public void SetToggleState(bool isOn)
        {
            IsOn = isOn;
        }

        public void SetInteractable(bool isInteractable)
        {
            IsInteractable = isInteractable;
        }

        public void SetAlpha(float alpha)
        {
            Alpha = alpha;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!IsInteractable)
            {
                return;
            }

            SetToggleState(!IsOn);
            onValueChanged.Invoke(IsOn);
        }
    }
}
