using UnityEngine;

namespace PirateKings.UGUi
{
    /// <summary>
    /// An on/off switch of the UI (e.g. auto-spin in the settings): holds its state, whether it can
    /// be used and its alpha.
    /// </summary>
    public class ToggleOnOff : MonoBehaviour
    {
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
    }
}
