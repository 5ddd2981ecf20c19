/*
 * Runs the Facebook popup, which has four layouts: connect, invite, connected and
 * friends-permission. Awake records the default positions, scale, title text and active states of
 * the parts that layouts change, and SetValuesToDefault restores them after every close. Show is a
 * coroutine that fills the layout, hides slot-machine and menu UI, starts the popup background and
 * waits until the DarkBackgrounds instance is no longer visible before running the base show.
 * ClosePopup logs analytics, brings back the hidden UI and fades out. OnDoneFading then
 * deactivates and resets the popup. A granted friends permission reloads the preloader scene.
 */
using System;
using System.Collections;
using MideRel;
using PirateKings.Framework.Services;
using PirateKings.GUI.Darkbackground;
using UnityEngine;
using UnityEngine.UI;
using PirateKings.Game.Gameplay;

public class FacebookConnect : FadingPopup
{
    public Text HighTitleText;

    public Text LowTitleText;

    public tk2dSprite TitleRibbon;

    public GameObject Background;

    public tk2dSprite PirateBottleImage;

    public Text ConnectedText;

    public Text SpinRewardText;

    public Text StarRewardText;

    public Text CashRewardText;

    public Text GameSaveText;

    public GameObject FacebookButton;

    public GameObject PlayButton;

    public GameObject Disclaimer;

    [SerializeField]
    private GameObject ProvideFriendsPermissionScreen;

    [SerializeField]
    private GameObject TextsAndCheckBoxesGameObject;

    public Transform ConnectedBgTransform;

    public Transform ConnectedRibbonTransform;

    public Transform ConnectedPopupTransform;

    /// <summary>
    /// Set by Show. SetContents uses it to pick a layout, and ClosePopup uses it to decide whether
    /// to do the extra refresh for the Connected layout.
    /// </summary>
    private ConnectPopupType _type;

    /// <summary>
    /// The analytics popup type picked by SetContents or ShowProvideFriendsPermissionScreen, then
    /// reported again when the popup closes.
    /// </summary>
    private MessagePopup.PopupType _currentPopupType;

    /// <summary>
    /// The trigger passed to Show. It goes into every analytics call and decides the extra data
    /// sent on connect.
    /// </summary>
    private PopupTrigger _showPopupTrigger;

    /// <summary>
    /// These defaults are needed because the Connected layout moves the ribbon, the background and
    /// the popup itself, and every layout toggles child objects.
    /// </summary>
    private Vector3 _titleRibbonLocalPositionDefault;

    private Vector3 _backgroundLocalPositionDefault;

    private Vector3 _backgroundLocalScaleDefault;

    private Vector3 _defaultLocalPosition;

    private string _highTitleTextDefault;

    private bool _pirateBottleImageActiveStateDefault;

    private bool _textsAndCheckBoxesGameObjectActiveStateDefault;

    private bool _facebookButtonActiveStateDefault;

    private bool _playButtonActiveStateDefault;

    private bool _disclaimerActiveStateDefault;

    private bool _highTitleActiveStateDefault;

    private bool _provideFriendsPermissionScreenActiveStateDefault;

    private const string BLUE_RIBBON_SPRITE = "ribbon-blue-FB";

    private const string GREEN_RIBBON_SPRITE = "ribbon-green";

    /// <summary>
    /// base.Awake runs first. The captures must come before any layout change, because they record
    /// the scene's initial state as the defaults.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _titleRibbonLocalPositionDefault = TitleRibbon.transform.localPosition;
        _backgroundLocalPositionDefault = Background.transform.localPosition;
        _backgroundLocalScaleDefault = Background.transform.localScale;
        _defaultLocalPosition = transform.localPosition;
        _highTitleTextDefault = HighTitleText.text;
        _highTitleActiveStateDefault = HighTitleText.gameObject.activeSelf;
        _pirateBottleImageActiveStateDefault = PirateBottleImage.gameObject.activeSelf;
        _textsAndCheckBoxesGameObjectActiveStateDefault = TextsAndCheckBoxesGameObject.activeSelf;
        _facebookButtonActiveStateDefault = FacebookButton.activeSelf;
        _playButtonActiveStateDefault = PlayButton.activeSelf;
        _disclaimerActiveStateDefault = Disclaimer.activeSelf;
        _provideFriendsPermissionScreenActiveStateDefault = ProvideFriendsPermissionScreen.activeSelf;
    }

    private void Start()
    {
        // The background is switched off here because this class drives UguiDarkBackgrounds
        // itself, in Show and in ClosePopup.
        AffectsGUIBackground = false;
    }

    public IEnumerator Show(ConnectPopupType type, PopupTrigger popupTrigger)
    {
        _type = type;
        _showPopupTrigger = popupTrigger;

        HideTopRightMenu();

        // An inactive popup is activated and left until the end of the frame before its contents
        // are changed.
        if (!base.gameObject.activeSelf)
        {
            base.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        // An unknown layout type deactivates the popup and ends the coroutine without showing
        // anything.
        if (!SetContents(popupTrigger))
        {
            base.gameObject.SetActive(false);
            yield break;
        }

        // Token and chest UI is hidden only while on the slot machine. ClosePopup shows the
        // buy-tokens button and countdown again under the same check.
        if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine)
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.HideBuyTokensButton();
            JellySingletonHolder<TokenCountdown, TokenCountdown>.Instance.Hide();
            JellySingletonHolder<TreasureChest, TreasureChest>.Instance.StopShakingChest();
        }

        // The Ugui background coroutine runs on a helper object, and the loop then polls every
        // frame until the DarkBackgrounds instance stops being visible. Only after that does the
        // base show run.
        MideRel.Utils.JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.PopupBackground));

        while (JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.IsVisible)
        {
            yield return null;
        }

        CallBaseShow();
    }

    private void HideTopRightMenu()
    {
        GUIManager instance = JellySingletonHolder<GUIManager, GUIManager>.Instance;
        instance.HideTopRightMenu();
        instance.HideSideMenu();
        instance.HideNavigationButtons();
    }

    /// <summary>
    /// Reward texts come from login variables. Cash uses "N0" digit grouping, so 25000 is shown as
    /// "25,000" in an English culture. Both title texts are hidden first, then the chosen layout
    /// turns one back on. The Connected layout overwrites the three reward texts with their
    /// "received" wording and moves parts to the Connected* transforms. Returns false for an
    /// unknown type, in which case no analytics are logged.
    /// </summary>
    private bool SetContents(PopupTrigger popupTrigger)
    {
        string spinBonus = LoginResponseContainer.LoginResponse.Variables.fb_connect_spin_bonus.ToString();
        string cashBonus = LoginResponseContainer.LoginResponse.Variables.fb_connect_cash_bonus.ToString("N0");
        string starBonus = LoginResponseContainer.LoginResponse.Variables.fb_connect_rank_point_bonus.ToString();
        SpinRewardText.text = string.Format(PirateKingStrings.FacebookConnect.GetSpinsFormat, spinBonus);
        StarRewardText.text = string.Format(PirateKingStrings.FacebookConnect.GetStarsFormat, starBonus);
        CashRewardText.text = string.Format(PirateKingStrings.FacebookConnect.GetCashFormat, cashBonus);
        LowTitleText.gameObject.SetActive(false);
        HighTitleText.gameObject.SetActive(false);
        switch (_type)
        {
            case ConnectPopupType.Connect:
                HighTitleText.gameObject.SetActive(true);
                TitleRibbon.SetSprite("ribbon-blue-FB");
                HighTitleText.text = PirateKingStrings.FacebookConnect.ConnectTitleText;
                PirateBottleImage.gameObject.SetActive(true);
                _currentPopupType = MessagePopup.PopupType.ConnectToFacebook;
                break;
            case ConnectPopupType.ProvideFriendsPermissions:
                ShowProvideFriendsPermissionScreen();
                break;
            case ConnectPopupType.Invite:
                HighTitleText.gameObject.SetActive(true);
                TitleRibbon.SetSprite("ribbon-green");
                HighTitleText.text = PirateKingStrings.FacebookConnect.InviteTitleText;
                PirateBottleImage.gameObject.SetActive(true);
                _currentPopupType = MessagePopup.PopupType.FacebookInvite;
                break;
            case ConnectPopupType.Connected:
                TitleRibbon.SetSprite("ribbon-blue-FB");
                LowTitleText.gameObject.SetActive(true);
                LowTitleText.text = PirateKingStrings.FacebookConnect.ConnectedTitle;
                SpinRewardText.text = string.Format(PirateKingStrings.FacebookConnect.SpinRewardReceived, spinBonus);
                StarRewardText.text = string.Format(PirateKingStrings.FacebookConnect.StarRewardReceived, starBonus);
                CashRewardText.text = string.Format(PirateKingStrings.FacebookConnect.CashRewardReceived, cashBonus);
                GameSaveText.text = PirateKingStrings.FacebookConnect.GameSaved;
                FacebookButton.gameObject.SetActive(false);
                PlayButton.gameObject.SetActive(true);
                TitleRibbon.transform.localPosition = ConnectedRibbonTransform.localPosition;
                Background.transform.localPosition = ConnectedBgTransform.localPosition;
                Background.transform.localScale = ConnectedBgTransform.localScale;
                transform.localPosition = ConnectedPopupTransform.localPosition;
                Disclaimer.gameObject.SetActive(false);
                PirateBottleImage.gameObject.SetActive(false);
                ConnectedText.gameObject.SetActive(true);
                _currentPopupType = MessagePopup.PopupType.FacebookConnected;
                break;
            default:
                Debugger.Log("Nonexistant popup type sent", Debugger.LogLevelType.Error);
                return false;
        }
        // The analytics type has been set by the chosen case before this line logs it.
        AnalyticsManager.LogPopupOpened(_currentPopupType, popupTrigger);
        return true;
    }

    /// <summary>
    /// Hides the bottle, texts, buttons and disclaimer, then shows the permission screen.
    /// SetValuesToDefault later restores every one of these objects.
    /// </summary>
    private void ShowProvideFriendsPermissionScreen()
    {
        HighTitleText.text = PirateKingStrings.FacebookConnect.ConnectTitleText;
        PirateBottleImage.gameObject.SetActive(false);
        TextsAndCheckBoxesGameObject.SetActive(false);
        FacebookButton.SetActive(false);
        PlayButton.SetActive(false);
        Disclaimer.SetActive(false);
        HighTitleText.gameObject.SetActive(true);
        TitleRibbon.SetSprite("ribbon-green");
        _currentPopupType = MessagePopup.PopupType.FB_FriendPermissions;
        ProvideFriendsPermissionScreen.SetActive(true);
    }

    /// <summary>
    /// Both the Facebook and Play buttons stay usable under the modal, so either layout's main
    /// button can be pressed.
    /// </summary>
    protected override void SetModals()
    {
        JellyServiceLocator.InputManager.SetModal(FacebookButton.gameObject, PlayButton.gameObject);
    }

    /// <summary>
    /// Runs the inherited Show(bool) coroutine with false, on this component.
    /// </summary>
    private void CallBaseShow()
    {
        StartCoroutine(Show(false));
    }

    /// <summary>
    /// The popup closes right after the connect request is made; it does not wait for the result.
    /// </summary>
    public void ConnectClicked()
    {
        JellyServiceLocator.GameplayEventBus.ReportFacebookConnectClicked();

        AnalyticsManager.ExtraData extraData = GetExtraData();

        JellySingletonHolder<GUIManager, GUIManager>.Instance.ConnectToFacebook(true, extraData);
        ClosePopup();
    }

    /// <summary>
    /// OutOfSpins maps to OutOfSpinsFbConnect. Every other trigger maps to MatiesFbConnect.
    /// </summary>
    private AnalyticsManager.ExtraData GetExtraData()
    {
        switch (_showPopupTrigger)
        {
            case PopupTrigger.OutOfSpins:
                return AnalyticsManager.ExtraData.OutOfSpinsFbConnect;

            default:
                return AnalyticsManager.ExtraData.MatiesFbConnect;
        }
    }

    public void CloseClicked()
    {
        ClosePopup();
    }

    /// <summary>
    /// Handler for the close request. When the popup is not open it does nothing and returns false;
    /// otherwise it closes and returns true.
    /// </summary>
    protected override bool GotCloseEvent()
    {
        if (!IsOpen)
        {
            return false;
        }

        ClosePopup();
        return true;
    }

    /// <summary>
    /// Closing the Connected layout also refreshes the spin bar from the latest player image and
    /// shows any queued popups. Leaving the permission screen this way is logged as
    /// PermissionsDenied, and any other layout is logged with empty extra data.
    /// </summary>
    private void ClosePopup()
    {
        if (_type == ConnectPopupType.Connected)
        {
            TutorialManager.Instance.OnSpinsPopupClosed();
            CKMClient client = JellyServiceLocator.CkmClient;
            JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(client.LatestPlayerImage.Spins);
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowQueuedPopups();
        }

        if (_currentPopupType == MessagePopup.PopupType.FB_FriendPermissions)
            AnalyticsManager.LogPopupClosed(_currentPopupType, AnalyticsManager.ExtraData.PermissionsDenied, _showPopupTrigger);
        else 
            AnalyticsManager.LogPopupClosed(_currentPopupType, AnalyticsManager.ExtraData.Empty, _showPopupTrigger);

        MideRel.Utils.JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None));
        
        if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine)
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowBuyTokensButton();
            MideRel.Utils.JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<TokenCountdown, TokenCountdown>.Instance.Show());
        }

        // OnDoneFading runs after the fade to finish the reset.
        Close(OnDoneFading);
    }

    /// <summary>
    /// On success, logs the permission popup as closed with PermissionsGranted, marks the save as
    /// connected and reloads the preloader scene. On failure nothing happens and the popup stays
    /// open.
    /// </summary>
    public void AskForFriendsPermissionClicked()
    {
        JellyServiceLocator.PirateKingsFacebook.AskForFriendsPermission((success, callResult) =>
        {
            if (success)
            {
                AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.FB_FriendPermissions, AnalyticsManager.ExtraData.PermissionsGranted, _showPopupTrigger);
                SaveManager.IsConnectedToFacebook = true;
                Application.LoadLevel(PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX);
            }
        });
    }

    /// <summary>
    /// Deactivation and the reset happen only after the fade, so the layout does not visibly jump
    /// back to its defaults while it is still on screen.
    /// </summary>
    private void OnDoneFading()
    {
        gameObject.SetActive(false);
        ShowTopRightMenu();
        SetValuesToDefault();

        JellyServiceLocator.GameplayEventBus.ReportPopupClosedClicked();
    }

    private void ShowTopRightMenu()
    {
        GUIManager instance = JellySingletonHolder<GUIManager, GUIManager>.Instance;
        instance.ShowSideMenu();
        instance.ShowTopRightMenu();
        instance.ShowNavigationButtons();
    }

    /// <summary>
    /// ForceClose runs only while IsOpen, so repeated close calls after the first are ignored.
    /// </summary>
    public override void Close(Action callback)
    {
        if (IsOpen)
            ForceClose(callback);
    }

    /// <summary>
    /// LowTitleText is not reset here because SetContents hides it at the start of every show.
    /// ConnectedText is always turned off, whatever its initial state was.
    /// </summary>
    private void SetValuesToDefault()
    {
        TitleRibbon.transform.localPosition = _titleRibbonLocalPositionDefault;
        Background.transform.localPosition = _backgroundLocalPositionDefault;
        Background.transform.localScale = _backgroundLocalScaleDefault;
        transform.localPosition = _defaultLocalPosition;

        HighTitleText.text = _highTitleTextDefault;
        HighTitleText.gameObject.SetActive(_highTitleActiveStateDefault);
        PirateBottleImage.gameObject.SetActive(_pirateBottleImageActiveStateDefault);
        TextsAndCheckBoxesGameObject.SetActive(_textsAndCheckBoxesGameObjectActiveStateDefault);
        FacebookButton.SetActive(_facebookButtonActiveStateDefault);
        PlayButton.SetActive(_playButtonActiveStateDefault);
        Disclaimer.SetActive(_disclaimerActiveStateDefault);
        ProvideFriendsPermissionScreen.SetActive(_provideFriendsPermissionScreenActiveStateDefault);

        ConnectedText.gameObject.SetActive(false);
    }

    public enum ConnectPopupType
    {
        Connect,
        Invite,
        Connected,
        ProvideFriendsPermissions
    }
}
