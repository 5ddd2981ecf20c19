using UnityEngine;

/// <summary>
/// The slot machine's spin button: it shows the tokens left, spins on a tap and shakes when there
/// is nothing to spin with.
/// </summary>
public class SlotMachineButton : JellySingleton<SlotMachineButton, SlotMachineButton>, ITouchable
{
    public enum ButtonState
    {
        Spin,
        NoTokens,
        RVFreeSpin
    }

    public exSpriteFont CountText;

    public ButtonState State { get; private set; }
    public int CoinCount { get; private set; }

    public void ShowAndUpdateButton(int coinCount)
    {
        gameObject.SetActive(true);
        var changed = coinCount != CoinCount;
        CoinCount = coinCount;
        State = coinCount > 0 ? ButtonState.Spin : ButtonState.NoTokens;
        if (CountText != null)
        {
            CountText.text = coinCount.ToString();
        }
        if (changed)
        {
            Debug.Log(string.Format("Slot machine tokens: {0}", coinCount));
        }
    }

    public void Shake()
    {
        Debug.Log("No slot tokens left");
    }

    public void OnTouch()
    {
    }

    public void OnRelease()
    {
        OnClick();
    }

    public void OnClick()
    {
        var slotMachine = SlotMachine.Instance;
        if (slotMachine.IsSpinning)
        {
            return;
        }
        slotMachine.TapSpin(true, State);
    }
}
