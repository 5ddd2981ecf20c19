/*
 * Shows one message at a time in a Text field. GetMessageText turns a message type and optional
 * values into text. The Show coroutine displays that text, optionally locks input, waits, and then
 * calls Close. Close releases any input lock and deactivates the object, and callers can also use
 * it directly to dismiss the message early. _shownCount ties each wait to the Show call that
 * started it, so only the latest message hides the popup.
 */
using System;
using System.Collections;
using MideRel;
using PirateKings.Input;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short text message over the game (connection failed, purchase done...): shown for a while,
/// optionally with input locked, then hidden.
/// </summary>
public class SimpleTextPopup : MonoBehaviour
{
    public enum MessageTextType
    {
        ConnectionFailure,
        ServerError,
        LoginFailed,
        NoCoins,
        NotEnoughCashAndIAPNotWorking,
        PurchaseInitiated,
        PurchaseFailure,
        PurchaseCashSuccess,
        PurchaseSpinsSuccess,
        PurchaseTokenSuccess,
        TreasureChestUnavailable,
        AttackIslandChanged,
        GotIncentiveReward,
        FailedIncentiveReward,
    }

    public Text MessageText;
    public float DefaultShowTime = 2f;

    private InputLockObject _inputLock;
    private int _shownCount;

    public bool IsOpen { get; private set; }

    public string GetMessageText(MessageTextType type, params object[] parameters)
    {
        string template;
        switch (type)
        {
            case MessageTextType.ConnectionFailure: template = PirateKingStrings.SimpleTextPopup.ConnectionFailure; break;
            case MessageTextType.ServerError: template = "Something went wrong. Please try again."; break;
            case MessageTextType.LoginFailed: template = "Sign-in failed."; break;
            case MessageTextType.NoCoins: template = "You have no coins left."; break;
            case MessageTextType.NotEnoughCashAndIAPNotWorking: template = "Not enough coins, and the store is unavailable."; break;
            case MessageTextType.PurchaseInitiated: template = "Purchase in progress..."; break;
            case MessageTextType.PurchaseFailure: template = PirateKingStrings.SimpleTextPopup.PurchaseFailure; break;
            case MessageTextType.PurchaseCashSuccess: template = "You got {0} coins!"; break;
            case MessageTextType.PurchaseSpinsSuccess: template = "You got {0} spins!"; break;
            case MessageTextType.PurchaseTokenSuccess: template = "You got {0} tokens!"; break;
            case MessageTextType.TreasureChestUnavailable: template = "The treasure chest opens after {0} free spins."; break;
            case MessageTextType.AttackIslandChanged: template = "That island has changed. Pick another target."; break;
            case MessageTextType.GotIncentiveReward: template = "You got your reward! {0}"; break;
            case MessageTextType.FailedIncentiveReward: template = "The reward could not be given. {0}"; break;
            // Types without a template show their enum name as the text.
            default: template = type.ToString(); break;
        }

        try
        {
            // Null parameters become an empty array so that templates without placeholders still
            // format.
            return string.Format(template, parameters ?? new object[0]).Trim();
        }
        catch (FormatException)
        {
            // A template with {0} and no value throws when formatted, so the placeholder is
            // removed instead, e.g. GotIncentiveReward with no values gives "You got your
            // reward!".
            return template.Replace("{0}", string.Empty).Trim();
        }
    }

    /// <summary>
    /// Shows the message for showTime seconds (DefaultShowTime when not positive); a newer message
    /// replaces it and owns the hiding.
    /// </summary>
    public IEnumerator Show(MessageTextType type, bool disableInput = false, float showTime = -1, params object[] parameters)
    {
        var message = GetMessageText(type, parameters);
        // Each Show takes a new number, and after the wait only the call whose number is still the
        // latest may close. Show A at time 0 and B at time 1, both for 2s: A's check at 2 fails,
        // and B closes the popup at 3.
        var shown = ++_shownCount;
        IsOpen = true;
        if (MessageText != null)
        {
            MessageText.text = message;
        }

        gameObject.SetActive(true);
        Debug.Log("Message: " + message);
        // Only one lock is held at a time: a later Show asking for a lock while one is held reuses
        // it, and only Close releases it.
        if (disableInput && _inputLock == null && JellyServiceLocator.InputManager != null)
        {
            _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, "SimpleTextPopup", "Message shown"));
        }

        yield return new WaitForSeconds(showTime > 0 ? showTime : DefaultShowTime);
        // IsOpen is also checked so that a popup already closed by a direct Close call is not
        // closed again.
        if (shown == _shownCount && IsOpen)
        {
            Close();
        }
    }

    public void Close()
    {
        if (_inputLock != null)
        {
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
            _inputLock = null;
        }

        IsOpen = false;
        gameObject.SetActive(false);
    }
}
