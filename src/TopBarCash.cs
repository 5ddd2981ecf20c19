/*
 * Shows a cash amount in a sprite font and, when asked, counts up to a new value in MaxSteps equal
 * jumps while the text pulses in size and may take steal colors. UpdateCash sets up the count and
 * starts two repeating invokes, CountNextStep and ScaleTopMenuCash, which
 * StopCountingCashAnimation cancels once the steps run out.
 */
using UnityEngine;

public class TopBarCash : MonoBehaviour
{
    public int CashUpdateInterval = 1;
    public int MaxSteps = 25;
    public float CashTextExpansion;

    public Color StealTopColor;
    public Color StealBotColor;
    public Color StealOutlineColor;

    private float _interval;
    private exSpriteFont _textBox;
    private int _currentCash = 0;
    private int _jumpValue;
    private int _remainder;
    private int _stepsLeft;
    private bool _topMenuScaledUp;

    private Color _initialTopColor;
    private Color _initialBotColor;
    private Color _initialOutlineColor;

    private bool _changedColor = false;

    /// <summary>
    /// Mid-animation this is the value shown so far, not the target.
    /// </summary>
    public int CurrentCash { get { return _currentCash; } }

    void Start()
    {
        // With the defaults this is 1 / 25 = 0.04 seconds per step, so a full count takes
        // CashUpdateInterval seconds.
        _interval = (float)CashUpdateInterval / (float)MaxSteps;
        _textBox = GetComponent<exSpriteFont>();
        _initialBotColor = _textBox.botColor;
        _initialTopColor = _textBox.topColor;
        _initialOutlineColor = _textBox.outlineColor;
    }

    public void Shake()
    {
        GetComponent<Shaker>().Shake(8f);
    }

    public void UpdateCash(int newCashValue, bool animate = false, bool wasStolen = false)
    {

        var cashChangeAmount = (newCashValue - _currentCash);

        if (!animate || cashChangeAmount == 0)
        {
            // Stops any running count and pulse before showing the value directly.
            CancelInvoke();
            _currentCash = newCashValue;
            UpdateTextBox(newCashValue);
            SetCashColor(false);
            return;
        }

        // Rounds the per-step jump to one significant digit and adds the rounding error at once as
        // _remainder, so the last step lands exactly on the target. For a change of 1234 over 25
        // steps: 49.36 rounds to 49, power 1, powerOfTen 10, jump 50, remainder 1234 - 1250 = -16.
        var jumpValue = Mathf.Round((float)cashChangeAmount / (float)MaxSteps);

        int power = Mathf.FloorToInt(Mathf.Log10(jumpValue));

        var powerOfTen = Mathf.Max(1, Mathf.FloorToInt(Mathf.Pow(10.0f, power)));

        _jumpValue = Mathf.RoundToInt(jumpValue / powerOfTen) * powerOfTen;

        _remainder = cashChangeAmount - _jumpValue * MaxSteps;
        _currentCash += _remainder;
        UpdateTextBox(_currentCash);
        _stepsLeft = MaxSteps;

        SetCashColor(wasStolen);

        InvokeRepeating("ScaleTopMenuCash", 0.05f, 0.05f);
        InvokeRepeating("CountNextStep", _interval, _interval);
    }

    private void SetCashColor(bool stolen)
    {
        _changedColor = stolen;
        if (stolen)
        {
            _textBox.topColor = StealTopColor;
            _textBox.botColor = StealBotColor;
            _textBox.outlineColor = StealOutlineColor;
        }
        else
        {
            _textBox.botColor = _initialBotColor;
            _textBox.topColor = _initialTopColor;
            _textBox.outlineColor = _initialOutlineColor;
        }
    }

    private void CountNextStep()
    {
        _currentCash += _jumpValue;
        UpdateTextBox(_currentCash);
        _stepsLeft--;
        if (_stepsLeft == 0)
        {
            StopCountingCashAnimation();
        }
    }

    private void UpdateTextBox(int cashAmount)
    {
        // "N0" prints the integer with group separators and no decimals.
        var text = string.Format("{0}", cashAmount.ToString("N0"));
        _textBox.text = text;
        _textBox.Commit();
    }

    private void ScaleTopMenuCash()
    {
        // Runs every 0.05 seconds, alternating between normal and expanded scale.
        _textBox.scale = _topMenuScaledUp ? Vector2.one : Vector2.one * CashTextExpansion;
        _topMenuScaledUp = !_topMenuScaledUp;
    }

    private void StopCountingCashAnimation()
    {
        _textBox.scale = Vector2.one;
        if(_changedColor)
        {
            SetCashColor(false);
        }
        CancelInvoke("CountNextStep");
        CancelInvoke("ScaleTopMenuCash");
    }
}
