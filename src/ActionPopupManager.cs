/*
 * Shows one transient action popup at a time, such as a steal, attack, blocked attack, being
 * attacked, being robbed, a finished last island, a rewarded-video steal or a sent friend request,
 * as a child instance made from a serialized prefab. A request that arrives while a popup is
 * visible is stored as an ActionQueue entry with boxed arguments. When the current popup raises
 * Closed, OnPopupClosed clears _currPopup and OnHideComplete runs the stored callback and clears
 * the input modal. It then replays the oldest queued request through its Show method, or checks
 * whether to reopen the finished-island popup when the queue is empty. The finished-island popup
 * yields to others: new requests hide it, and the Android back event ignores it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel;
using MideRel.Logs;
using PirateKings.Assets.Scripts.GUI.Popups;
using PirateKings.Managers.Helpers;
using UnityEngine;

public class ActionPopupManager : JellySingleton<ActionPopupManager, ActionPopupManager>
{
    /// <summary>
    /// ColorizeText wraps text in Unity rich-text color tags with these values: cyan for player
    /// names, yellow for amounts and damage, red for destruction.
    /// </summary>
    private const string COLOR_CYAN = "#00FFFF";

    private const string COLOR_YELLOW = "yellow";

    private const string COLOR_RED = "red";

    [SerializeField] private IconActionPopup _iconActionPopupPrefab;

    [SerializeField] private ButtonActionPopup _buttonActionPopupPrefab;

    [SerializeField] private FinishedIslandActionPopup _finishedIlIslandActionPopupPrefab;

    [SerializeField] private RvStealPopup _rvStealPopupPrefab;

    [SerializeField] private FriendRequestSentPopup _friendRequestSentPrefab;

    /// <summary>
    /// The popup now on screen. Visible is true exactly while this is non-null. CreateActionPopup
    /// sets it and OnPopupClosed clears it.
    /// </summary>
    private AbstractActionPopup _currPopup;

    /// <summary>
    /// Close callback for the current popup. OnHideComplete reads it and sets it to null before
    /// calling it, so it runs at most once even if it starts another popup.
    /// </summary>
    private Action _onPopupClosed;

    /// <summary>
    /// Seconds added to a timed popup's display time before the automatic Hide; with the default, a
    /// time of 3 gives a Hide after 3.75 s.
    /// </summary>
    public float SlideTime = 0.75f;

    private bool _initialized;

    /// <summary>
    /// Brag state from the last Steal, Attack or AttackBlocked popup; Brag reads these three fields
    /// when the player chooses to brag.
    /// </summary>
    private BragManager.BragType _currentBragType;

    private SimplePlayer _currentPlayer;
    private string _bragParameter;
    /// <summary>
    /// True from ShowFinishedLastIsland until OnHideComplete. While it is set, incoming requests
    /// hide the popup instead of waiting behind it, and GotCloseEvent leaves it open.
    /// </summary>
    private bool _isFinishedIslandVisible;

    /// <summary>
    /// First-in, first-out store of requests made while a popup was visible; OnHideComplete drains
    /// it one entry per close.
    /// </summary>
    private readonly Queue<ActionQueue> _queuedMessages = new Queue<ActionQueue>();

    /// <summary>
    /// One deferred request. parameters holds the arguments of the matching Show method in their
    /// order, without actionType, and OnHideComplete reads them back by position.
    /// </summary>
    public class ActionQueue
    {
        public enum ActionQueueType
        {
            Attack,
            AttackedBy,
            AttackBlocked,
            Steal,
            StolenBy
        }

        public object[] parameters;

        public ActionQueueType type;

        public ActionQueue(ActionQueueType type, params object[] parameters)
        {
            this.type = type;
            this.parameters = parameters;
        }
    }

    private static string Damaged
    {
        get
        {
            return ColorizeText(PirateKingStrings.SimpleWords.Damaged.ToLowerInvariant(), COLOR_YELLOW);
        }
    }

    private static string Destroyed
    {
        get { return ColorizeText(PirateKingStrings.SimpleWords.Destroyed.ToLowerInvariant(), COLOR_RED); }
    }

    public bool Visible
    {
        get { return _currPopup != null; }
    }

    public override void Init()
    {
        // The guard keeps GotCloseEvent from being subscribed twice when Init is called again.
        if (_initialized)
        {
            return;
        }

        JellyServiceLocator.AndroidInput.OnCloseMenu += GotCloseEvent;
        _initialized = true;
    }

    /// <summary>
    /// Returns true when the back event was handled by hiding a popup, and false when nothing is
    /// shown or the finished-island popup is up.
    /// </summary>
    private bool GotCloseEvent()
    {
        if (!Visible || _isFinishedIslandVisible)
        {
            return false;
        }

        Hide();

        return true;
    }

    /// <summary>
    /// Callback first, then the modal cleared, then the next popup, so a callback sees the old
    /// popup gone before anything new appears.
    /// </summary>
    private void OnHideComplete()
    {
        _isFinishedIslandVisible = false;
        if (_onPopupClosed != null)
        {
            var onClosed = _onPopupClosed;
            _onPopupClosed = null;
            onClosed();
        }

        JellyServiceLocator.InputManager.ClearModal();

        // Replayed calls run with _currPopup already null, so Visible is false and they display
        // rather than queue again. The unboxing casts match the types the Show methods boxed when
        // they enqueued.
        if (_queuedMessages.Count > 0)
        {
            var nextPopup = _queuedMessages.Dequeue();
            var args = nextPopup.parameters;

            switch (nextPopup.type)
            {
                case ActionQueue.ActionQueueType.Attack:
                    ShowAttack(args[0] as SimplePlayer, args[1] as string, (bool) args[2], args[3] as string,
                        nextPopup.type, args[4] as Action);
                    break;

                case ActionQueue.ActionQueueType.AttackedBy:
                    ShowAttackedBy(args[0] as string, args[1] as AttackNewsData, (float) args[2], nextPopup.type,
                        args[3] as Action);
                    break;

                case ActionQueue.ActionQueueType.AttackBlocked:
                    ShowAttackBlocked(args[0] as SimplePlayer, args[1] as string, nextPopup.type,
                        args[2] as Action);
                    break;

                case ActionQueue.ActionQueueType.Steal:
                    var gold = (int) args[1];
                    var interrupted = (bool) args[2];
                    ShowSteal(args[0] as SimplePlayer, gold, interrupted, nextPopup.type, args[3] as Action);
                    break;

                case ActionQueue.ActionQueueType.StolenBy:
                    // StolenBy replays through ShowRobbedBy, which takes no action type.
                    ShowRobbedBy(args[0] as string, (int) args[1], (float) args[2], args[3] as Action);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        else
        {
            // Only when nothing is waiting does the finished-island popup get a chance to come
            // back.
            ReopenFinishedLastIsland();
        }
    }

    /// <summary>
    /// For example, ("damaged", "yellow") gives "&lt;color=yellow&gt;damaged&lt;/color&gt;".
    /// </summary>
    private static string ColorizeText(string textToColor, string colorName)
    {
        var underColorName = "<color=" + colorName + ">" + textToColor + "</color>";
        return underColorName;
    }

    private static string ColorizeMoneyText(int moneyAmount, string moneyColor = COLOR_YELLOW)
    {
        // N0 adds group separators with no decimals under the current culture; 12345 gives
        // "$12,345" with an English culture.
        var moneyAmountStr = string.Format("${0:N0}", moneyAmount);
        var coloredAmount = ColorizeText(moneyAmountStr, moneyColor);
        return coloredAmount;
    }

    /// <summary>
    /// A positive time schedules Hide after time plus SlideTime. A zero time cancels any pending
    /// Hide so an earlier timer cannot close this popup. The coroutine does all its work on its
    /// first step.
    /// </summary>
    private IEnumerator Show(float time = 0)
    {
        _currPopup.Show();
        if (time > 0f)
        {
            Invoke("Hide", time + SlideTime);
        }
        else
        {
            CancelInvoke("Hide");
        }

        yield break;
    }

    /// <summary>
    /// Makes the manager active, hides the side menu, slides in the top-right menu, creates a
    /// Button popup and chooses its button layout. It shows the popup with no timer, so the popup
    /// stays until it is closed.
    /// </summary>
    private void ShowBlockingMessage(ActionQueue.ActionQueueType actionType, bool withBrag = false,
        Action OnPopupCloseCallback = null)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }


        JellySingletonHolder<GUIManager, GUIManager>.Instance.HideSideMenu(animate: true);
        if (!JellySingletonHolder<GUIManager, GUIManager>.Instance.TopRightMenuSlider.IsVisible)
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.TopRightMenuSlider.SlideIn();
        }

        // ShowSteal and ShowAttackBlocked pass no callback here and assign _onPopupClosed after
        // this call returns.
        _onPopupClosed = OnPopupCloseCallback;

        var popup = CreateActionPopup(ActionPopupType.Button) as ButtonActionPopup;

        // Share mode needs the server variable, an Attack, AttackBlocked or Steal action, and a
        // non-web platform. Otherwise SetButtons gets withBrag, which callers set from the friend
        // check.
        var isShareGameEnabled = LoginResponseContainer.LoginResponse.Variables.share_game_enabled;
        var isAttackOrSteal = actionType == ActionQueue.ActionQueueType.Attack ||
                              actionType == ActionQueue.ActionQueueType.AttackBlocked ||
                              actionType == ActionQueue.ActionQueueType.Steal;
        if (isShareGameEnabled && isAttackOrSteal && !RuntimePlatformHelper.IsWeb)
        {
            switch (actionType)
            {
                case ActionQueue.ActionQueueType.Attack:
                case ActionQueue.ActionQueueType.AttackBlocked:
                    popup.SwitchToShareAttackMode(_currentBragType);
                    break;
                case ActionQueue.ActionQueueType.Steal:
                    popup.SwitchToShareStealMode(_currentBragType);
                    break;
            }
        }
        else
        {
            popup.SetButtons(withBrag);
        }

        StartCoroutine(Show());
    }

    public void ShowSteal(SimplePlayer player, int stolenAmount, bool interrupted, ActionQueue.ActionQueueType actionType,
        Action callback = null)
    {
        // Queued with the same arguments. If the finished-island popup is in the way it is hidden,
        // and the resulting close replays this request from OnHideComplete.
        if (Visible)
        {
            _queuedMessages.Enqueue(new ActionQueue(ActionQueue.ActionQueueType.Steal,
                player, stolenAmount, interrupted, callback));
            if (_isFinishedIslandVisible)
            {
                Hide();
            }

            return;
        }

        var coinsStolenText = ColorizeMoneyText(stolenAmount, COLOR_YELLOW);
        var playerName = ColorizeText(player.Name, COLOR_CYAN);
        // interrupted picks a format with the player name first; otherwise the amount comes first.
        var messageText = interrupted
            ? string.Format(PirateKingStrings.ActionPopup.SomeoneFoundFormat, playerName, coinsStolenText)
            : string.Format(PirateKingStrings.ActionPopup.YouStoleFromFormat, coinsStolenText, playerName);

        // Brag parameter is the grouped number without the "$" or color tags.
        _bragParameter = stolenAmount.ToString("N0");
        _currentPlayer = player;
        _currentBragType = BragManager.BragType.Steal;

        var isFriend = JellyServiceLocator.PirateKingsFacebook.IsFriend(player.FBID.ToString());
        ShowBlockingMessage(actionType, isFriend);
        SetMessageText(messageText);
        // Assigned after ShowBlockingMessage because that call stores its own callback argument,
        // null here, in _onPopupClosed.
        _onPopupClosed = callback;
    }

    /// <summary>
    /// Uses the player, type and parameter kept by the last blocking popup; BragCallback resets the
    /// initiated flag.
    /// </summary>
    public void Brag()
    {
        BragManager.IsBraggingInitiated = true;
        BragManager.Brag(_currentPlayer.FBID.ToString(), _currentBragType, _bragParameter, BragCallback);
    }

    private void BragCallback(bool didSucceed, string postId, string reason)
    {
        BragManager.IsBraggingInitiated = false;
        if (didSucceed)
        {
            JellyLog.Log("Brag posted successfully: {0}", LogLevelType.Trace, postId);
        }
        else
        {
            JellyLog.Log("Brag posting failed: {0}", LogLevelType.Trace, reason);
        }

        // The popup is hidden whether or not the post succeeded.
        Hide();
    }

    public void ShowAttack(SimplePlayer player, string attackedItem, bool isDestroyed, string wonCash,
        ActionQueue.ActionQueueType actionType, Action callback = null)
    {
        if (Visible)
        {
            _queuedMessages.Enqueue(new ActionQueue(ActionQueue.ActionQueueType.Attack,
                player, attackedItem, isDestroyed, wonCash, callback));
            if (_isFinishedIslandVisible)
            {
                Hide();
            }

            return;
        }

        var verb = isDestroyed
            ? PirateKingStrings.ActionPopup.YouDestroyedAndWonFormat
            : PirateKingStrings.ActionPopup.YouDamagedAndWonFormat;
        // wonCash arrives as text; "500" becomes "<color=yellow>$500</color>".
        wonCash = ColorizeText("$" + wonCash, COLOR_YELLOW);
        var playerName = ColorizeText(player.Name, COLOR_CYAN);

        // The lowercased item name is used both as the brag parameter and in the message.
        _bragParameter = attackedItem.ToLower();
        _currentPlayer = player;
        _currentBragType = isDestroyed ? BragManager.BragType.DestroyIsland : BragManager.BragType.DamageIsland;

        var isFriend = JellyServiceLocator.PirateKingsFacebook.IsFriend(player.FBID.ToString());
        ShowBlockingMessage(actionType, isFriend, callback);
        SetMessageText(string.Format(verb, playerName, attackedItem.ToLower(), wonCash));
    }

    public void ShowAttackBlocked(SimplePlayer player, string gainedGold, ActionQueue.ActionQueueType actionType,
        Action callback = null)
    {
        if (Visible)
        {
            _queuedMessages.Enqueue(new ActionQueue(ActionQueue.ActionQueueType.AttackBlocked,
                player, gainedGold, callback));
            if (_isFinishedIslandVisible)
            {
                Hide();
            }

            return;
        }

        var playerName = ColorizeText(player.Name, COLOR_CYAN);
        gainedGold = ColorizeText("$" + gainedGold, COLOR_YELLOW);

        // The shield brag carries no parameter.
        _bragParameter = string.Empty;
        _currentPlayer = player;
        _currentBragType = BragManager.BragType.AttackShield;

        var isFriend = JellyServiceLocator.PirateKingsFacebook.IsFriend(player.FBID.ToString());
        ShowBlockingMessage(actionType, isFriend);
        string formattedText = string.Empty;
        formattedText = string.Format(PirateKingStrings.ActionPopup.BlockedYourAttackFormat, playerName, gainedGold);
        SetMessageText(formattedText);
        _onPopupClosed = callback;
    }

    /// <summary>
    /// Shown without the Visible check or the queue; it hides itself after 4 s plus SlideTime, 4.75
    /// s by default.
    /// </summary>
    public void ShowFriendRequestSent()
    {
        CreateActionPopup(ActionPopupType.FriendRequestSent);
        StartCoroutine(Show(4f));
    }

    /// <summary>
    /// Shown after a one-second delay and never given a timer; HideRvSteal hides it only while it
    /// is still the current popup.
    /// </summary>
    public void ShowRvSteal()
    {
        CreateActionPopup(ActionPopupType.RvSteal);
        StartCoroutine(ShowRvStealInternal());
    }

    private IEnumerator ShowRvStealInternal()
    {
        yield return new WaitForSeconds(1f);
        _currPopup.Show();
    }

    public void HideRvSteal()
    {
        if (_currPopup is RvStealPopup)
        {
            _currPopup.Hide();
        }
    }

    /// <summary>
    /// Icon popup whose verb depends on whether the attack was revenge, and whose icon and wording
    /// depend on the result. It hides itself after time plus SlideTime when time is positive.
    /// </summary>
    public void ShowAttackedBy(string playerName, AttackNewsData attackNewsData, float time,
        ActionQueue.ActionQueueType actionType,
        Action callback = null)
    {
        if (Visible)
        {
            _queuedMessages.Enqueue(new ActionQueue(ActionQueue.ActionQueueType.AttackedBy,
                playerName, attackNewsData, time, callback));
            if (_isFinishedIslandVisible)
            {
                Hide();
            }

            return;
        }

        var verb = attackNewsData.Type == AttackType.Revenge
            ? PirateKingStrings.SimpleWords.RevengedLowerCase
            : PirateKingStrings.SimpleWords.AttackedLowerCase;
        playerName = ColorizeText(playerName, COLOR_CYAN);

        var popup = CreateActionPopup(ActionPopupType.Icon) as IconActionPopup;

        var messageText = string.Empty;
        // A result other than these three leaves the message empty and the icon unset.
        switch (attackNewsData.Result)
        {
            case AttackResult.Shield:
                messageText = string.Format(PirateKingStrings.ActionPopup.AttackButShieldFormat, playerName, verb);
                popup.SetIcon(IconActionPopup.ActionPopupIconType.Shiled);
                break;

            case AttackResult.DestroyedItem:
                messageText = string.Format(PirateKingStrings.ActionPopup.JustActionedYouFormat, playerName, verb,
                    Destroyed, IslandItemNameConverter.GetItemName(attackNewsData.AttackedItem));
                popup.SetIcon(IconActionPopup.ActionPopupIconType.Cannon);
                break;

            case AttackResult.DamagedItem:
                messageText = string.Format(PirateKingStrings.ActionPopup.JustActionedYouFormat, playerName, verb,
                    Damaged,
                    IslandItemNameConverter.GetItemName(attackNewsData.AttackedItem));
                popup.SetIcon(IconActionPopup.ActionPopupIconType.Cannon);
                break;
        }

        SetMessageText(messageText);
        StartCoroutine(Show(time));
        _onPopupClosed = callback;
    }

    public void ShowRobbedBy(string playerName, int stolenAmount, float time, Action callback = null)
    {
        if (Visible)
        {
            _queuedMessages.Enqueue(new ActionQueue(ActionQueue.ActionQueueType.StolenBy,
                playerName, stolenAmount, time, callback));
            if (_isFinishedIslandVisible)
            {
                Hide();
            }

            return;
        }

        var coinsStolenText = ColorizeMoneyText(stolenAmount, COLOR_YELLOW);
        playerName = ColorizeText(playerName, COLOR_CYAN);

        var popup = CreateActionPopup(ActionPopupType.Icon) as IconActionPopup;

        var messageText = string.Format(PirateKingStrings.ActionPopup.JustStoleFromYouFormat, playerName,
            coinsStolenText);
        SetMessageText(messageText);

        popup.SetIcon(IconActionPopup.ActionPopupIconType.Skull);
        StartCoroutine(Show(time));
        _onPopupClosed = callback;
    }

    /// <summary>
    /// The flag is set before anything else so that requests made during the wait hide this popup.
    /// If the manager was inactive it is activated and one frame end passes before showing.
    /// Navigation buttons appear after Show.
    /// </summary>
    public IEnumerator ShowFinishedLastIsland(float time = 0, Action callback = null)
    {
        _isFinishedIslandVisible = true;
        var newText = ColorizeText(PirateKingStrings.SimpleWords.NewUpperCase, COLOR_YELLOW);
        var mainText = string.Format(PirateKingStrings.ActionPopup.NewIslandsComingSoonFormat, newText);
        var popup = CreateActionPopup(ActionPopupType.FinishedIsland) as FinishedIslandActionPopup;
        popup.SetMainText(mainText);
        popup.SetSecondaryText(PirateKingStrings.ActionPopup.CanKeepPlayingIsland);
        _onPopupClosed = callback;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        // Waiting on Show takes no extra frames, because Show finishes on its first step.
        yield return StartCoroutine(Show(time));
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowNavigationButtons();
    }

    public void Hide()
    {
        // A pending auto-hide is cancelled, so it cannot hide a later popup.
        CancelInvoke("Hide");
        if (_currPopup != null)
        {
            _currPopup.Hide();
            return;
        }

        // With no popup, the after-close work still runs, so the queue is drained or the
        // finished-island check happens.
        OnHideComplete();
    }

    private void ReopenFinishedLastIsland()
    {
        // Reopens only when it is not already shown, the island view is current and not in
        // transition, the main menu slide is at zero or below, and the last island is finished.
        var slideProgress = JellyServiceLocator.MainMenuInterface.CurrentDraggableSlideProgress;
        var shouldNotShow = _isFinishedIslandVisible || JellySingletonHolder<TransitionManager, TransitionManager>
                                .Instance.CurrentState != TransitionManager.TransitionState.MyIslandView
                                || JellySingletonHolder<TransitionManager, TransitionManager>.Instance.IsTransitioning
                                || slideProgress > 0f || !JellySingletonHolder<IslandManager, IslandManager>.Instance
                                    .DidFinishMaxIsland;
        if (shouldNotShow)
        {
            return;
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        StartCoroutine(ShowFinishedLastIsland());
    }

    private void SetMessageText(string wantedText)
    {
        _currPopup.SetMainText(wantedText);
    }

    private enum ActionPopupType
    {
        Button,
        FinishedIsland,
        Icon,
        RvSteal,
        FriendRequestSent
    }


    /// <summary>
    /// Every popup type becomes _currPopup, is parented under this manager and gets OnPopupClosed
    /// on Closed. Button, FinishedIsland and Icon are created at the origin with no rotation;
    /// RvSteal and FriendRequestSent use the prefab's own pose.
    /// </summary>
    private AbstractActionPopup CreateActionPopup(ActionPopupType popupType)
    {
        switch (popupType)
        {
            case ActionPopupType.Button:
                _currPopup = InstantiateActionPopupPrefab(_buttonActionPopupPrefab);
                break;

            case ActionPopupType.FinishedIsland:
                _currPopup = InstantiateActionPopupPrefab(_finishedIlIslandActionPopupPrefab);
                break;

            case ActionPopupType.Icon:
                _currPopup = InstantiateActionPopupPrefab(_iconActionPopupPrefab);
                break;

            case ActionPopupType.RvSteal:
                _currPopup = Instantiate(_rvStealPopupPrefab);
                break;

            case ActionPopupType.FriendRequestSent:
                _currPopup = Instantiate(_friendRequestSentPrefab);
                break;

            default:
                throw new ArgumentOutOfRangeException("popupType", popupType, null);
        }

        // Passing false keeps the prefab's local position, rotation and scale relative to this
        // transform.
        _currPopup.transform.SetParent(transform, false);

        _currPopup.Closed += OnPopupClosed;
        return _currPopup;
    }

    private AbstractActionPopup InstantiateActionPopupPrefab(AbstractActionPopup buttonAbstractActionPopupPrefab)
    {
        return Instantiate(buttonAbstractActionPopupPrefab, Vector3.zero,
            Quaternion.identity) as AbstractActionPopup;
    }

    private void OnPopupClosed()
    {
        // Unsubscribing and clearing _currPopup before OnHideComplete makes Visible false, so the
        // next queued request is shown instead of queued again.
        _currPopup.Closed -= OnPopupClosed;
        _currPopup = null;

        OnHideComplete();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the back-event handler added in Init.
        JellyServiceLocator.AndroidInput.OnCloseMenu -= GotCloseEvent;
    }
}
