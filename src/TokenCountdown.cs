/*
 * Tracks the time of the next free token as a point on Time.realtimeSinceStartup, first set from
 * the login response's NextFreeSlotSpinSeconds, and shows it as a countdown text. Each frame,
 * Update refreshes the text. Once the time has passed and the slot machine is idle with no free
 * coin, it asks the server for the spins amount. OnSlotSpinsAmount hands a valid answer to the
 * slot machine or schedules a retry in 60 seconds. Show starts a full new interval when the
 * previous wait ran out without a free coin.
 */
using System;
using System.Collections;
using MideRel;
using UnityEngine;

/// <summary>
/// The countdown under the slot machine to the next free daily token. When it runs out the token
/// count is asked again, and the free token appears.
/// </summary>
[RequireComponent(typeof(GUIFader))]
public class TokenCountdown : JellySingleton<TokenCountdown, TokenCountdown>
{
    /// <summary>
    /// The wait for the next free token once one was spent.
    /// </summary>
    public float FreeTokenIntervalSeconds = 4 * 60 * 60;
    public exSpriteFont Text;

    private float _freeTokenAt;
    private bool _isAsking;
    private bool _loggedIn;
    private GUIFader _fader;

    public GUIFader Fader
    {
        get
        {
            if (_fader == null)
            {
                // Fetched lazily and added when missing, although RequireComponent normally puts
                // it on the object already.
                _fader = GetComponent<GUIFader>() ?? gameObject.AddComponent<GUIFader>();
            }
            return _fader;
        }
    }

    public float RemainingSeconds
    {
        get { return Mathf.Max(0f, _freeTokenAt - Time.realtimeSinceStartup); }
    }

    public string RemainingText { get; private set; }

    public override void Init()
    {
        if (!GameManager.Instance.IsInit)
        {
            return;
        }
        GameManager.Instance.LoggedIn += OnLoggedIn;
        // A login that finished before Init is applied at once, so the countdown starts even
        // though its LoggedIn event was missed.
        if (LoginResponseContainer.LoginResponse != null)
        {
            OnLoggedIn(LoginResponseContainer.LoginResponse);
        }
    }

    private void OnLoggedIn(LoginResponse response)
    {
        _loggedIn = true;
        _freeTokenAt = Time.realtimeSinceStartup + response.NextFreeSlotSpinSeconds;
    }

    /// <summary>
    /// Coroutine: fades the countdown in; a spent free token starts a new wait.
    /// </summary>
    public IEnumerator Show()
    {
        var slotMachine = SlotMachine.Instance;
        if (slotMachine != null && !slotMachine.HasFreeCoin && RemainingSeconds <= 0f && !_isAsking)
        {
            // With the wait over, no free coin and no request pending, a new full interval starts:
            // 4 * 60 * 60 = 14400 seconds by default.
            _freeTokenAt = Time.realtimeSinceStartup + FreeTokenIntervalSeconds;
        }
        gameObject.SetActive(true);
        UpdateText(true);
        yield return Fader.FadeIn();
    }

    public void Hide()
    {
        Fader.FadeOut();
    }

    private void Update()
    {
        UpdateText(false);
        var slotMachine = SlotMachine.Instance;
        if (_loggedIn && RemainingSeconds <= 0f && !_isAsking && slotMachine != null && !slotMachine.HasFreeCoin && !slotMachine.IsSpinning)
        {
            // _isAsking stops Update from sending a request every frame while one is in flight;
            // OnSlotSpinsAmount clears it.
            _isAsking = true;
            JellyServiceLocator.CkmClient.GetSlotMachineSpinsAmount(OnSlotSpinsAmount);
        }
    }

    private void OnSlotSpinsAmount(GetSlotSpinsAmountResponse response)
    {
        _isAsking = false;
        // A missing or invalid response retries after 60 seconds, the same as a valid one without
        // a free spin.
        if (response == null || !response.IsValid)
        {
            _freeTokenAt = Time.realtimeSinceStartup + 60f;
            return;
        }
        SlotMachine.Instance.UpdateTokens(response);
        if (!response.HasFreeSpin)
        {
            _freeTokenAt = Time.realtimeSinceStartup + 60f;
        }
    }

    private void UpdateText(bool log)
    {
        var slotMachine = SlotMachine.Instance;
        var text = slotMachine != null && slotMachine.HasFreeCoin
            ? "Free token!"
            : "Free token in " + TimeSpan.FromSeconds(Mathf.CeilToInt(RemainingSeconds)).ToString(@"hh\:mm\:ss");
        // Unchanged text is skipped, so the label and the log are touched only when the shown text
        // changes.
        if (text == RemainingText)
        {
            return;
        }
        RemainingText = text;
        if (Text != null)
        {
            Text.text = text;
        }
        if (log)
        {
            Debug.Log(text);
        }
    }
}
