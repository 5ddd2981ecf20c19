using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug buttons on the prize table: each one makes the next spin land on its slot (through
/// Wheel.Cheat, sent only when the game allows cheats).
/// </summary>
public class PaytableCheat : MonoBehaviour
{
    public List<GameObject> CheatButtons = new List<GameObject>();

    /// <summary>
    /// Each cheat button sets the slot of its place in CheatButtons.
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < CheatButtons.Count; i++)
        {
            int slotId = i;
            UIButton button = CheatButtons[i].GetComponent<UIButton>();
            if (button != null)
            {
                button.Clicked += () => SetCheatSlot(slotId);
            }
        }
    }

    /// <summary>
    /// Called with the slot index of the pressed cheat button.
    /// </summary>
    public void SetCheatSlot(int slotId)
    {
        Wheel wheel = Wheel.Instance as Wheel;
        if (wheel == null)
        {
            return;
        }
        wheel.Cheat = slotId;
        Debugger.Log("Paytable cheat: next spin lands on slot " + slotId);
    }
}
