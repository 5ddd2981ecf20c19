/*
 * A singleton drop-down panel: the object itself is a tab bar that slides down from above, and its
 * Scroll child carries a content panel that slides in beneath it. Show hides other GUI, drops the
 * tab and then runs ShowContent; SwitchContent and CloseContent slide content out and in, and
 * Close reverses everything and deactivates the object unless the menu is pinned as top-bar-only.
 * Each transition holds an input lock for its duration, and a GuiOnly lock is held while content
 * is open. During a touch drag, Update forwards vertical mouse movement to the current list
 * container.
 */
using System.Collections;
using System.Collections.Generic;
using PirateKings;
using PirateKings.Input;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(MoveTween))]
public class TopMenu : JellySingleton<TopMenu, TopMenu>, ITouchable
{

    #region Variables

    public Easing.EaseType CloseContentEase = Easing.EaseType.InOutQuad;
    public Easing.EaseType CloseTabEase = Easing.EaseType.InOutQuad;
    public float CloseTabOffset = -38;

    public Easing.EaseType ShowContentEase = Easing.EaseType.InOutQuad;
    public float ShowContentTime = 0.75f;
    public Easing.EaseType ShowTabEase = Easing.EaseType.InOutQuad;
    public float ShowTabTime = 0.3f;

    public Easing.EaseType SwitchContentCloseEase = Easing.EaseType.InOutQuad;
    public Easing.EaseType SwitchContentShowEase = Easing.EaseType.InOutQuad;
    public float SwitchContentTime = 0.4f;

    public const int VISIBLE_FRIEND_AMOUNT = 5;

    public Transform Scroll;

    public tk2dSlicedSprite Background;
    public tk2dSlicedSprite BottomBackground;

    public Resizable3Slice ScrollFold;

    public Transform CloseTab;
    public Transform Content;
    public Transform WoodBackground;
    public Transform LoadingIconPosition;
    public Transform LoadingIconWebPosition;

    public GameObject IconBackground;
    public Vector3 WoodBackgroundWebScale = new Vector3(1.45f, 1.45f, 1.0f);
    public float WoodBackgroundPositionY = 48.15f;

    public float BackgroundWebDimensionX = 927.0f;
    public float FoldWebWidth = 3.35f;
    public Vector3 IconBackgroundWebPosition = new Vector3(-320.5444f, -138.1885f, -1.0f);
    public float ScrollColliderCenterWeb = -40.27f;
    public float ScrollColliderSizeWeb = 839.6f;

    public TextMeshProUGUI Title;

    /// <summary>
    /// Local positions for Scroll set in Init, together with _bgOpenPos: fully hidden, and lowered
    /// just enough to leave the footer showing.
    /// </summary>
    private Vector3 _bgClosePos;
    private Vector3 _bgCloseWithFooterPos;

    private Vector3 _bgOpenPos;
    /// <summary>
    /// Legacy content passed to Show; Close resets and hides it, and LoginToFacebook and
    /// InviteFriends pick their analytics tag by whether it is the AttackMenu instance.
    /// </summary>
    private ITopMenuContentLegacy _currentContentLegacy;

    /// <summary>
    /// Content object currently in the scroll; deactivated when content closes or is switched, and
    /// slid back in by the footer close button.
    /// </summary>
    private GameObject _currentContentGO;

    /// <summary>
    /// Receives drag deltas in Update; while null, drags are ignored.
    /// </summary>
    private IListItemContainer _currentListContainer;
    private bool _isDragging;
    /// <summary>
    /// True in top-bar-only mode, where Close keeps the tab bar visible and only slides content
    /// away.
    /// </summary>
    private bool _isTopPinned;
    private float _lastDragYPos;

    private Vector3 _openedPos;

    /// <summary>
    /// True after CloseContent with keepFooter; Close then has to move Scroll out itself because
    /// CloseContent returns early when no content is open.
    /// </summary>
    private bool _isFooterShown;

    private enum FooterCloseFunctionality
    {
        Close,
        ShowCurrentContent
    }

    /// <summary>
    /// Chooses what OnCloseButton does: close the whole menu, or slide the stored content back in
    /// when only the footer is showing.
    /// </summary>
    private FooterCloseFunctionality _footerCloseFunctionality;

    public bool IsContentOpen { get; private set; }

    public bool IsVisible { get; private set; }

    public float BottomYPosition { get; private set; }

    private tk2dSprite _woodBackgroundSprite;

    private BoxCollider _scrollCollider;

    #region Input locks

    /// <summary>
    /// The three transition requests (show, switch, close) use InputMode.None; the content-showing
    /// and top-bar-only states use GuiOnly and stay locked until a later call releases them.
    /// </summary>
    private InputLockRequest _inputLockRequestShowingContent = new InputLockRequest(InputMode.GuiOnly,"TopMenu","Top menu Showing contentLegacy");
    private InputLockRequest _inputLockRequestShowTopMenu = new InputLockRequest(InputMode.None,"TopMenu","Show top menu");
    private InputLockRequest _inputLockRequestSwitchContent = new InputLockRequest(InputMode.None,"TopMenu","Switch contentLegacy");
    private InputLockRequest _inputLockRequestCloseContent = new InputLockRequest(InputMode.None,"TopMenu","Close contentLegacy");
    private InputLockRequest _inputLockRequestOnlyTopBar = new InputLockRequest(InputMode.GuiOnly,"TopMenu","Show only top bar");

    /// <summary>
    /// Handles returned by LockInput and later passed to UnlockInput; each LockInput call replaces
    /// the stored handle.
    /// </summary>
    private InputLockObject _inputLockShowTopMenu;
    private InputLockObject _inputLockShowOnlyTopBar;
    private InputLockObject _inputLockCloseContent;
    private InputLockObject _inputLockSwitchContent;
    private InputLockObject _inputLockContentShowing;

    #endregion

    #endregion

    #region Properties

    public bool IsOpen
    {
        get { return gameObject.activeSelf; }
    }

    #endregion

    #region ITouchable implementation

    public void OnRelease()
    {

    }

    public void OnTouch()
    {
        // The drag ends in Update when the mouse button goes up, not in OnRelease.
        _isDragging = true;
        _lastDragYPos = Input.mousePosition.y;
    }

    #endregion

    public override void Init()
    {
        // Does nothing until GameManager is initialised, leaving positions unset and the close
        // event not subscribed.
        if (!GameManager.Instance.IsInit)
        {
            return;
        }
        _scrollCollider = Scroll.GetComponent<BoxCollider>();
        _woodBackgroundSprite = WoodBackground.GetComponent<tk2dSprite>();
        _openedPos = new Vector3(0, 0, transform.localPosition.z);
        var bottomBgBounds = BottomBackground.GetBounds();
        var modifiedBackgroundBounds = Background.GetBounds();
        modifiedBackgroundBounds.Encapsulate(bottomBgBounds);

        var scrollFold = ScrollFold.transform;
        // Twice the combined height of Background and BottomBackground puts Scroll well clear
        // above the view; the footer position lowers that by the wood background height plus half
        // the fold collider height.
        _bgClosePos = new Vector3(0, modifiedBackgroundBounds.size.y * 2, Scroll.localPosition.z);
        _bgCloseWithFooterPos = _bgClosePos + (_woodBackgroundSprite.GetBounds().size.y + scrollFold.GetComponent<Collider>().bounds.size.y*.5f)*Vector3.down;
        _bgOpenPos = new Vector3(0, 0, Scroll.localPosition.z);
        BottomYPosition = Mathf.Abs(scrollFold.localPosition.y - Content.localPosition.y) + 70.0f;
        // Scroll starts hidden so the first ShowContent slides it in from above.
        Scroll.localPosition = _bgClosePos;
        MideRel.JellyServiceLocator.AndroidInput.OnCloseMenu += GotCloseEvent;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        MideRel.JellyServiceLocator.AndroidInput.OnCloseMenu -= GotCloseEvent;
    }

    private Vector3 RecalculateClosePosition()
    {
        // Hidden height of the tab bar: wood background plus the icon background only when active,
        // so Show sets IconBackground before calling this.
        var backgroundHeight = IconBackground.activeSelf ? IconBackground.GetComponent<tk2dSprite>().GetBounds().size.y : 0;
        return new Vector3(0, _woodBackgroundSprite.GetBounds().size.y + backgroundHeight, transform.localPosition.z);
    }

    private bool GotCloseEvent()
    {
        // Returns true only when it starts a Close, which needs both the menu and its content
        // open.
        if (!IsOpen || !IsContentOpen)
            return false;
        StartCoroutine(Close());
        return true;
    }

    private IEnumerator Start()
    {
        // The object stays active for half a second after Start, then is deactivated; Show is what
        // activates it again.
        yield return new WaitForSeconds(0.5f);
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Only acts between OnTouch and mouse button up, and only with a list container to scroll.
        if (_isDragging == false || _currentListContainer == null)
            return;
        if (Input.GetMouseButtonUp(0))
        {
            _isDragging = false;
            _currentListContainer.ScrollRelease();
            return;
        }
        // Vertical mouse movement since the previous frame, e.g. 310 then 298 gives -12.
        var deltaY = Input.mousePosition.y - _lastDragYPos;
        _lastDragYPos = Input.mousePosition.y;
        _currentListContainer.UpdateScroll(deltaY, true);
    }

    public void UnpinTop(bool showSideMenu = true, bool showTopRightMenu = true)
    {
        // Clearing the pin before Close makes it take the full path: slide the tab away, restore
        // menus and deactivate.
        _isTopPinned = false;
        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockShowOnlyTopBar);
        StartCoroutine(Close(showSideMenu, showTopRightMenu));
    }

    public void OnCloseButton()
    {
        switch (_footerCloseFunctionality)
        {
            case FooterCloseFunctionality.Close:
				StartCoroutine(Close());
                break;
            case FooterCloseFunctionality.ShowCurrentContent:
                ShowCurrentContent();
                break;
        }
    }

    public IEnumerator Close()
    {
        yield return StartCoroutine(Close(true,true));
    }

    /// <summary>
    /// Hides the top menu and restores the important GUI elements.
    /// </summary>
    public IEnumerator Close(bool showSideMenu, bool showTopRightMenu)
    {
        //Restore the GUI elements
        if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState ==
            TransitionManager.TransitionState.SlotMachine)
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowBuyTokensButton();
        }

        if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState ==
            TransitionManager.TransitionState.MyIslandView)
        {
            StartCoroutine(JellySingletonHolder<IslandShop, IslandShop>.Instance.SetIslandShopVisibility(true));
        }

        // Puts the close tab back under Scroll, undoing PinCloseToTop.
        UnpinCloseFromTop();

        //Move out
        if (_isFooterShown)
        {
            // In the footer-only state IsContentOpen is false, so CloseContent returns at once and
            // this tween is what removes the footer.
            Vector3JellyTween.Play<MoveTween>(Scroll.gameObject, _bgClosePos, 0.3f, CloseContentEase);
        }

        MideRel.JellyServiceLocator.MainMenuInterface.SetActive(true);

        //Move background out
        var contentClose = StartCoroutine(CloseContent());

        // CloseContent runs alongside; after a quarter of ShowContentTime (0.1875 seconds with the
        // default 0.75) the hide sound plays.
        yield return new WaitForSeconds(ShowContentTime / 4.0f);

        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.TopMenuHide);

        // In top-bar-only mode the tab bar stays up and the object stays active; only the content
        // closes and the top-bar lock is released.
        if (_isTopPinned)
        {
            yield return contentClose;
            JellySingletonHolder<AttackMenu, AttackMenu>.Instance.Reset();
            MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockShowOnlyTopBar);
        }
        else
        {
            // The tab slides up by its own height while content is still sliding out; half way
            // through (0.15 seconds by default) the legacy content is reset and hidden.
            Vector3JellyTween.Play<MoveTween>(gameObject, RecalculateClosePosition(), ShowTabTime, CloseTabEase);

            yield return new WaitForSeconds(ShowTabTime / 2f);

            //wait for background content to slide out
            if (_currentContentLegacy != null)
            {
                _currentContentLegacy.Reset();
                _currentContentLegacy.Hide();
            }

            // Back on the island view, a completed island shows the finish screen; otherwise the
            // island name view opens unless already open.
            if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState ==
                TransitionManager.TransitionState.MyIslandView)
            {
                //Check for island completion
                if (JellySingletonHolder<IslandManager, IslandManager>.Instance.CheckIslandCompletion())
                {
                    JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowFinishIsland();
                }
                else if (!JellySingletonHolder<IslandNameView, IslandNameView>.Instance.IsOpen)
                {
                    StartCoroutine(
                        JellySingletonHolder<IslandNameView, IslandNameView>.Instance.Show(
                            JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata));
                }
            }

            if (showSideMenu)
            {
                JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSideMenu();
            }

            if (showTopRightMenu)
            {
                JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTopRightMenu();

                if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState ==
                    TransitionManager.TransitionState.MyIslandView)
                {
                    JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowPromotionalIcon();
                }
            }

            // Awaited: deactivating below would end CloseContent before it marks the content
            // closed and releases its lock.
            yield return contentClose;

            MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockContentShowing);

            IsVisible = false;

            gameObject.SetActive(false);

            MideRel.JellyServiceLocator.GameplayEventBus.ReportTopMenuOpenStateChange(false);
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowNavigationButtons(false);
        }
    }

    /// <summary>
    /// Shows the top menu and hides the important GUI elements.
    /// </summary>
    public IEnumerator Show(ITopMenuContentLegacy contentLegacy, GameObject currentListItemContainer, bool showIconBackground, string title = null, bool showOnlyTopBar = false)
    {
        // A fresh Show starts with no footer state, so a later Close won't run the footer tween.
        _isFooterShown = false;

        // Input is locked for the whole show sequence and released once content is in place.
        _inputLockShowTopMenu = MideRel.JellyServiceLocator.InputManager.LockInput(_inputLockRequestShowTopMenu);

        //store current menu
        _currentContentLegacy = contentLegacy;

        _isTopPinned = showOnlyTopBar;

        //Sets up the icon for the content
        IconBackground.SetActive(showIconBackground);

        if (string.IsNullOrEmpty(title))
        {
            Title.gameObject.SetActive(false);
        }
        else
        {
            Title.gameObject.SetActive(true);
            Title.text = title;
        }

        //Hide other GUI elements
        JellySingletonHolder<GUIManager, GUIManager>.Instance.HideSideMenu(true);
        JellySingletonHolder<GUIManager, GUIManager>.Instance.HideTopRightMenu(true);
        JellySingletonHolder<GUIManager, GUIManager>.Instance.HideNavigationButtons();

        if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState ==
            TransitionManager.TransitionState.SlotMachine)
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.HideBuyTokensButton();
        }

        // Activated before any StartCoroutine on this object, since Unity refuses to start
        // coroutines on an inactive GameObject; the island shop coroutine below relies on this.
        gameObject.SetActive(true);

        if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState ==
            TransitionManager.TransitionState.MyIslandView)
        {
            StartCoroutine(JellySingletonHolder<IslandShop, IslandShop>.Instance.SetIslandShopVisibility(false));
        }

        // The tab starts hidden above, sized by the icon background just set, then slides to local
        // (0, 0) at its own depth.
        transform.localPosition = RecalculateClosePosition();

        Vector3JellyTween.Play<MoveTween>(gameObject, _openedPos, ShowTabTime, ShowTabEase);
        IsVisible = true;

        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.TopMenuShow);

        if (JellySingletonHolder<GUIManager, GUIManager>.Instance.FinishedIsland.IsVisible)
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.HideFinishIsland();
        }

        if (JellySingletonHolder<IslandNameView, IslandNameView>.Instance.IsOpen)
        {
            JellySingletonHolder<IslandNameView, IslandNameView>.Instance.Hide();
        }

        if (!showOnlyTopBar)
        {
            // Full mode waits for the content slide; top-bar-only mode only records the container
            // for drag scrolling without moving Scroll.
            yield return StartCoroutine(ShowContent(currentListItemContainer));
        }
        else
        {
            if (currentListItemContainer != null)
            {
                _currentContentGO = currentListItemContainer;
                SetCurrentListContainer(currentListItemContainer);
            }
        }

		MideRel.JellyServiceLocator.MainMenuInterface.SetActive(false);

        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockShowTopMenu);


        if (showOnlyTopBar)
        {
            // Top-bar-only mode keeps a GuiOnly lock until UnpinTop or the pinned path of Close
            // releases it.
            _inputLockShowOnlyTopBar = MideRel.JellyServiceLocator.InputManager.LockInput(_inputLockRequestOnlyTopBar);
            yield break;
        }

    }

    public IEnumerator CloseContent(bool reset = false, bool didSwitch = false,bool keepFooter = false)
    {
        // Released first because the content is about to leave, even when no content is open.
        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockContentShowing);

        if (reset && _currentContentLegacy != null)
        {
            _currentContentLegacy.Reset();
        }

        // With nothing open it returns here, after the optional Reset and without touching the
        // footer state.
        if (!IsContentOpen)
        {
            yield break;
        }

        _inputLockCloseContent = MideRel.JellyServiceLocator.InputManager.LockInput(_inputLockRequestCloseContent);

        // Switch timing is 0.4 seconds and normal timing 0.75 by default; keepFooter stops Scroll
        // at the footer position instead of fully out.
        Vector3JellyTween.Play<MoveTween>(Scroll.gameObject, keepFooter ? _bgCloseWithFooterPos : _bgClosePos, didSwitch ? SwitchContentTime : ShowContentTime, CloseContentEase);
        yield return new WaitForSeconds(didSwitch ? SwitchContentTime : ShowContentTime);

        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockCloseContent);

        // When the footer is kept, the close button re-shows the stored content instead of closing
        // the menu.
        SetFooterCloseFunctionality(!keepFooter);

        _isFooterShown = keepFooter;

        IsContentOpen = false;

        if (_currentContentGO != null)
        {
            _currentContentGO.SetActive(false);
        }
    }

    public IEnumerator ShowContent(GameObject content, bool didSwitch = false)
    {
        content.SetActive(true);
        _currentContentGO = content;
        // A ListItemContainer2 anywhere under content takes drag scrolling; otherwise content
        // itself is searched for a container.
        var listObject = content.GetComponentInChildren<ListItemContainer2>();
        if (listObject != null)
        {
            SetCurrentListContainer(listObject.gameObject);
        }
        else
        {
            SetCurrentListContainer(content);
        }

        Vector3JellyTween.Play<MoveTween>(Scroll.gameObject, _bgOpenPos, didSwitch ? SwitchContentTime : ShowContentTime, ShowContentEase);
        // While content is open the close button closes the whole menu.
        SetFooterCloseFunctionality(true);
        yield return new WaitForSeconds(didSwitch ? SwitchContentTime : ShowContentTime);

        // Content counts as open only after the slide; then the switch lock is released and a
        // GuiOnly lock is held until CloseContent, SwitchContent or Close releases it.
        IsContentOpen = true;
        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockSwitchContent);
        _inputLockContentShowing = MideRel.JellyServiceLocator.InputManager.LockInput(_inputLockRequestShowingContent);
    }

    private void SetCurrentListContainer(GameObject toGet)
    {
        // Prefers ListItemContainer and falls back to ListItemContainer2; the field ends up null
        // when neither is present.
        var baseListContainer = toGet.GetComponent<ListItemContainer>();
        if (baseListContainer != null)
        {
            _currentListContainer = baseListContainer;
        }
        else
        {
            _currentListContainer = toGet.GetComponent<ListItemContainer2>();
        }
    }

    public IEnumerator SwitchContent(GameObject newContent)
    {
        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockContentShowing);

        // Held from here until the end of ShowContent.
        _inputLockSwitchContent = MideRel.JellyServiceLocator.InputManager.LockInput(_inputLockRequestSwitchContent);

        AudioManager.SoundFXType audioType;
        // A change sound when replacing open content, the show sound when sliding in onto an empty
        // scroll.
        if (IsContentOpen)
        {
            audioType = AudioManager.SoundFXType.TopMenuChange;
        }
        else
        {
            audioType = AudioManager.SoundFXType.TopMenuShow;
        }
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(audioType);

        if (IsContentOpen)
        {
            // Old content slides out with switch timing too, so a full switch takes 0.8 seconds by
            // default.
            yield return StartCoroutine(CloseContent(false, true));
        }

        if (_currentContentGO != null)
        {
            _currentContentGO.SetActive(false);
        }

        if (newContent != null)
        {
            newContent.SetActive(true);
        }

        yield return StartCoroutine(ShowContent(newContent, true));
    }

    public void PinCloseToTop()
    {
        // Assigning parent keeps the world position, then y and z are overwritten; attached to the
        // tab bar, the close tab stays put when Scroll slides away.
        CloseTab.parent = transform;
        var tempPos = CloseTab.localPosition;
        tempPos.y = -150;
        tempPos.z = -5;
        CloseTab.localPosition = tempPos;
    }

    public void UnpinCloseFromTop()
    {
        // Back under Scroll, it moves with the content panel again, drawn at depth -9 instead of
        // -5.
        CloseTab.parent = Scroll.transform;
        var tempPos = CloseTab.localPosition;
        tempPos.y = -150;
        tempPos.z = -9;
        CloseTab.localPosition = tempPos;
    }

    public void LoginToFacebook()
    {
        // Uses the attack menu tag when the current legacy content is the AttackMenu instance, and
        // the island menu tag for anything else, including null.
        JellySingletonHolder<GameManager, GameManager>.Instance.ConnectToFacebook(_currentContentLegacy == JellySingletonHolder<AttackMenu,AttackMenu>.Instance ? AnalyticsManager.ExtraData.AskAttackMenu : AnalyticsManager.ExtraData.AskIslandMenu);
    }

    public void InviteFriends()
    {
        StartCoroutine(JellySingletonHolder<InvitePopup,InvitePopup>.Instance.Show(_currentContentLegacy == JellySingletonHolder<AttackMenu,AttackMenu>.Instance ? AnalyticsManager.ExtraData.InviteNoFriendsAttackMenu : AnalyticsManager.ExtraData.InviteNoFriendsIslandMenu,true));
    }

    private void ShowCurrentContent()
    {
        // Used by the footer close button to slide the stored content back in with normal timing.
        StartCoroutine(ShowContent(_currentContentGO));
    }

    private void SetFooterCloseFunctionality(bool isClose)
    {
        if (isClose)
        {
            _footerCloseFunctionality = FooterCloseFunctionality.Close;
        }
        else
        {
            _footerCloseFunctionality = FooterCloseFunctionality.ShowCurrentContent;
        }
    }
}
