/*
 * Drives the free-chest reward popup, which shows the prize from a video bonus claim. Initialize
 * subscribes to the gameplay event bus, the view's claim button, the reward animation signals and
 * the wooden chest idle signals, and then starts a reward sequence chosen by prize type. Resource
 * prizes lock input to UI only and hand the prize to the FX manager. Avatar prizes close the view
 * and dispatch the avatar sequence signal. The reward update is dispatched once per prize: cash
 * when its coins hit the top bar, and other types when the animation ends. Claiming hides the
 * view, swaps the input lock and dispatches the claimed signal, and Remove undoes every
 * subscription and releases the lock.
 */
using MideRel;
using PirateKings.Assets.Scripts.Framework.DataTypes.Treasure;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Signals;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.GUI.Darkbackground;
using PirateKings.Framework.Services;
using PirateKings.GUI.Popups;
using PirateKings.Input;
using PirateKings.Framework.Signals.Popups;

public class FreeChestPopupMediator : BasePopupMediator<VideoBonusClaimResponseData>
{
    [Inject] public IPopupManager PopupManager { get; set; }
    [Inject] public FreeChestPopupView View { get; set; }
    [Inject] public ILegacyInputManager InputManager { get; set; }
    [Inject] public IncentiveClaimButtonClickedSignal ClaimButtonClickedSignalSignal { get; set; }
    [Inject] public ChestRewardAnimationEndedSignal RewardAnimationEnded { get; set; }
    [Inject] public RewardedCoinsHitTopBarSignal RewardedCoinsHitTopBar { get; set; }
    [Inject] public WoodenChestIdleStartSignal WoodenChestIdleStart { get; set; }
    [Inject] public WoodenChestIdleEndSignal WoodenChestIdleEnd { get; set; }
    [Inject] public IncentivePirateAvatarRewardSequenceSignal PirateAvatarRewardSequenceSignal { get; set; }
    [Inject] public UpdateIncetiveRewardSignal UpdateRewardSignal { get; set; }
    [Inject] public BackgroundClickedSignal BackgroundClickedSignal { get; set; }

    /// <summary>
    /// Handle from the most recent LockInput call, which UnlockInput releases; LockInput overwrites
    /// it, so a held lock must be released before a new one is taken.
    /// </summary>
    private InputLockObject _inputLock;

    /// <summary>
    /// Subscriptions come before StartRewardSequence, so the handlers are already attached when the
    /// sequence starts raising its signals.
    /// </summary>
    protected override void Initialize()
    {
        SubscribeToIncentiveChestUiTriggerEvent();
        SubscribeToClaimButtonClickedEvent();
        SubscribeToChestRewardAnimationSignals();
        SubscribeToWoodenChestIdleEvents();

        StartRewardSequence();
    }

    private void SubscribeToWoodenChestIdleEvents()
    {
        WoodenChestIdleStart.AddListener(OnWoodenChestIdleStart);
        WoodenChestIdleEnd.AddListener(OnWoodenChestIdleEnd);
    }

    private void UnsubscribeFromWoodenChestIdleEvents()
    {
        WoodenChestIdleStart.RemoveListener(OnWoodenChestIdleStart);
        WoodenChestIdleEnd.RemoveListener(OnWoodenChestIdleEnd);
    }

    private void SubscribeToIncentiveChestUiTriggerEvent()
    {
        // Removing before adding keeps the handler registered at most once if this runs again.
        JellyServiceLocator.GameplayEventBus.IncentiveChestUiTrigger -= ShowYouWonText;
        JellyServiceLocator.GameplayEventBus.IncentiveChestUiTrigger += ShowYouWonText;
    }

    private void SubscribeToChestRewardAnimationSignals()
    {
        RewardAnimationEnded.AddListener(OnRewardAnimationEnded);
        RewardedCoinsHitTopBar.AddListener(OnRewardedCoinsHitTopBar);
    }

    private void SubscribeToClaimButtonClickedEvent()
    {
        View.ClaimButtonClicked -= OnClaimButtonClicked;
        View.ClaimButtonClicked += OnClaimButtonClicked;
    }

    private void SubscribeBackgroundClickedSignal()
    {
        BackgroundClickedSignal.AddListener(HandleBackgroundClicked);
    }

    /// <summary>
    /// Background clicks are handled only while the wooden chest is idle, between the idle start
    /// and idle end signals.
    /// </summary>
    private void OnWoodenChestIdleStart()
    {
        SubscribeBackgroundClickedSignal();
    }

    private void OnWoodenChestIdleEnd()
    {
        UnsubscribeBackgroundClickedSignal();
    }

    private void StartRewardSequence()
    {
        // A prize type not listed here does nothing: no input lock, no FX and no avatar sequence.
        switch (PopupData.ChestPrizeType)
        {
            case ChestsTriggerController.ChestPrizeType.Cash:
            case ChestsTriggerController.ChestPrizeType.Spins:
            case ChestsTriggerController.ChestPrizeType.Stars:
            case ChestsTriggerController.ChestPrizeType.Shields:
            case ChestsTriggerController.ChestPrizeType.SlotCoins:
                // UGuiOnly still lets UI elements respond while the reward effects play.
                LockInput(InputMode.UGuiOnly);
                JellySingletonHolder<FXManager, FXManager>.Instance.RewardRecivedHandler(PopupData.ChestPrizeType);
                break;
            case ChestsTriggerController.ChestPrizeType.PirateAvatar:
            case ChestsTriggerController.ChestPrizeType.SpecialPirateAvatar:
                StartPirateAvatarRewardSequence();
                break;
        }
    }

    private void StartPirateAvatarRewardSequence()
    {
        // The view is closed before the response is checked, so an invalid response leaves the
        // popup closed with only a log entry and no signal.
        CloseView(View);

        if (PopupData.VideoBonusClaimResponse.Prize.BuyChestResponse == null || !PopupData.VideoBonusClaimResponse.IsValid)
        {
            Debugger.Log("Invalid VideoBonusClaimResponse");
            return;
        }

        PirateAvatarRewardSequenceSignal.Configure(PopupData.VideoBonusClaimResponse);
        PirateAvatarRewardSequenceSignal.Dispatch();
    }

    /// <summary>
    /// A close request is treated exactly like pressing the claim button.
    /// </summary>
    protected override void ClosePopupRequested()
    {
        OnClaimButtonClicked();
    }

    private void OnRewardAnimationEnded()
    {
        // Cash is skipped here because OnRewardedCoinsHitTopBar sends its update, so each prize
        // type is updated once.
        if (PopupData.ChestPrizeType != ChestsTriggerController.ChestPrizeType.Cash)
        {
            UpdateIncentiveReward(PopupData.ChestPrizeType);
        }

        CloseView(View);
    }

    private void OnRewardedCoinsHitTopBar()
    {
        if (PopupData.ChestPrizeType != ChestsTriggerController.ChestPrizeType.Cash)
        {
            return;
        }

        UpdateIncentiveReward(PopupData.ChestPrizeType);
    }

    private void OnRewardAnimationStarted()
    {
        if (PopupData.ChestPrizeType != ChestsTriggerController.ChestPrizeType.Cash)
        {
            return;
        }

        UpdateIncentiveReward(PopupData.ChestPrizeType);
    }

    private void UpdateIncentiveReward(PirateKings.Assets.Scripts.Framework.DataTypes.Treasure.ChestsTriggerController.ChestPrizeType prizeType)
    {
        UpdateRewardSignal.PrizeType = prizeType;
        UpdateRewardSignal.Amount = GetPrizeAmount();

        UpdateRewardSignal.Dispatch();
    }

    private int GetPrizeAmount()
    {
        // A null prize amount is sent as 0.
        return PopupData.VideoBonusClaimResponse.Prize.Amount ?? 0;
    }

    private void OnClaimButtonClicked()
    {
        // Order: hide the view, release the UI-only lock, take a full InputMode.None lock, hide
        // the background, then report the claimed prize type.
        View.Hide();
        UnlockInput();
        LockInput(InputMode.None);
        PopupManager.HideBackground();
        SendClaimedSignal(PopupData.ChestPrizeType);
    }

    private void SendClaimedSignal(ChestsTriggerController.ChestPrizeType prizeType)
    {
        ClaimButtonClickedSignalSignal.Dispatch(prizeType);
    }

    private void ShowYouWonText()
    {
        // The raw nullable amount goes to the view here, without the 0 fallback used by
        // GetPrizeAmount.
        var amount = PopupData.VideoBonusClaimResponse.Prize.Amount;
        // The skip button is hidden only for cash prizes.
        var doHideSkipButton = PopupData.ChestPrizeType == ChestsTriggerController.ChestPrizeType.Cash;
        View.SetWinAmount(amount, doHideSkipButton);
        View.EnableUiElements();
        View.ShowYouWonText();
    }

    private void LockInput(InputMode mode)
    {
        _inputLock = InputManager.LockInput(new InputLockRequest(mode, "Free Video Popup Lock", "Lock input during Free Video Popup", false));
    }

    /// <summary>
    /// Undoes every subscription made in Initialize and the background listener, then releases
    /// whatever lock _inputLock holds.
    /// </summary>
    protected override void Remove()
    {
        UnsubscribeToIncentiveChestUiTriggerEvent();
        UnsubscribeToClaimButtonClickedEvent();
        UnsubscribeFromChestRewardAnimationSignals();
        UnsubscribeBackgroundClickedSignal();
        UnsubscribeFromWoodenChestIdleEvents();
        UnlockInput();
    }

    private void UnlockInput()
    {
        InputManager.UnlockInput(_inputLock);
    }

    private void UnsubscribeToIncentiveChestUiTriggerEvent()
    {
        JellyServiceLocator.GameplayEventBus.IncentiveChestUiTrigger -= ShowYouWonText;
    }

    private void UnsubscribeToClaimButtonClickedEvent()
    {
        View.ClaimButtonClicked -= OnClaimButtonClicked;
    }

    private void UnsubscribeFromChestRewardAnimationSignals()
    {
        RewardAnimationEnded.RemoveListener(OnRewardAnimationEnded);
        RewardedCoinsHitTopBar.RemoveListener(OnRewardedCoinsHitTopBar);
    }

    private void UnsubscribeBackgroundClickedSignal()
    {
        BackgroundClickedSignal.RemoveListener(HandleBackgroundClicked);
    }

    /// <summary>
    /// Only the first click is handled; the listener is removed until the next idle start adds it
    /// again.
    /// </summary>
    private void HandleBackgroundClicked(StrangeUguiDarkBackgrounds.BackgroundType type)
    {
        JellySingletonHolder<FXManager, FXManager>.Instance.BackgroundClickedHandler();
        UnsubscribeBackgroundClickedSignal();
    }
}
