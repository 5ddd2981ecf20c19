/*
 * Runs a slide-out side menu and a second page that slides over it, driven by buttons, by calls
 * from other code and by pointer drags. Every slide starts in OnBeginSlide, which locks input to
 * UI only and hides island and slot machine elements. It ends in OnEndSlide, which commits
 * CurrentState and the open flags, resets the input lock, restores those elements and raises the
 * opened or closed event. The first page's horizontal anchored position drives everything else: a
 * drag sets it directly with the animator disabled, clips move it through the animator, and
 * UpdateSlideProgress turns it into a 0 to 1 progress value. That progress rotates the main camera
 * and shifts a set of GUI elements. One _isAnimating flag, set by PlayAnimation, blocks new opens,
 * closes and page switches while a clip plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel;
using MideRel.Extensions;
using PirateKings.Game.MyPirateAvatar;
using PirateKings.Input;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PirateKings.GUI.MainMenu
{
    /// <summary>
    /// Awake registers this instance with JellyServiceLocator as the main menu target, and other
    /// code drives it through IMainMenuInteractionInterface.
    /// </summary>
    public class MainMenuController : MonoBehaviour, IMainMenuInteractionInterface
    {
        /// <summary>
        /// Raised by UpdateSlideProgress with the opened fraction, on every drag step and on every
        /// frame a clip plays.
        /// </summary>
        public event Action<float> SideMenuSlideValueChanged;
        /// <summary>
        /// Raised by OnBeginSlide with the target state. The close event fires when the menu was
        /// open at the start of the slide, and the open event fires otherwise, so moving between
        /// the side menu and a second page raises the close event.
        /// </summary>
        public event Action<MainMenuStateType> SideMenuCloseStart;
        public event Action<MainMenuStateType> SideMenuOpenStart;
        /// <summary>
        /// Raised near the end of OnEndSlide with the committed state, just before the caller's
        /// callback.
        /// </summary>
        public event Action<MainMenuStateType> SideMenuOpened;
        public event Action<MainMenuStateType> SideMenuClosed;
        /// <summary>
        /// These four tab events bracket the show and hide clips of the collapsed tab; the End
        /// events fire once the clip's length has passed.
        /// </summary>
        public event Action HideSideMenuTabStart;
        public event Action HideSideMenuTabEnd;
        public event Action ShowSideMenuTabStart;
        public event Action ShowSideMenuTabEnd;

        /// <summary>
        /// Camera yaw in degrees with the menu fully closed; the yaw moves toward _cameraRotateYMin
        /// as the menu opens.
        /// </summary>
        [SerializeField]
        private float _cameraRotateYMax = 270f;

        [SerializeField]
        private float _cameraRotateYMin = 255f;

        /// <summary>
        /// Horizontal offset each affected element gains at full open, so at progress 0.5 an
        /// element sits half this distance right of its saved x.
        /// </summary>
        [SerializeField]
        private float _xAdditionToAffectedGuiElements = 400f;        
        /// <summary>
        /// Each element must appear only once, because Awake adds the elements as dictionary keys
        /// and Add throws on a duplicate key.
        /// </summary>
        [SerializeField]
        private Transform[] _affectedGuiElemens;
        [SerializeField]
        private MainMenuSecondPageController _secondPageController;
        [SerializeField]
        private MainMenuFirstPageController _firstPageController;
        [SerializeField]
        private TokenCountdown _tokenCountdown;

        [SerializeField]
        private Animator _firstMenuAnimator;

        [SerializeField]
        private Animator _secondMenuAnimator;

        [SerializeField]
        private RectTransform _firstMenuRectTransform;

        /// <summary>
        /// Active only while the menu is committed open.
        /// </summary>
        [SerializeField]
        private GameObject _closeArea;

        /// <summary>
        /// Toggled together by EnableOpenButtonColliders, and turned off while the input manager is
        /// modal.
        /// </summary>
        [SerializeField]
        private GameObject[] _sideMenuColliders;

        public string SelectedAvatarId => _secondPageController.SelectedAvatarId;

        /// <summary>
        /// Shared by every PlayAnimation coroutine: it is set when any clip starts and cleared when
        /// any one of them finishes.
        /// </summary>
        private bool _isAnimating;
        /// <summary>
        /// True from OnBeginDrag until OnEndDrag; OnEndDrag ignores a release without it, and
        /// WaitDraggableSlideClose waits on it.
        /// </summary>
        private bool _isDragging;
        private const string FirstMenuSlideRight0Animation = "FirstMenuSlideRight0";
        private const string FirstMenuSlideRight1Animation = "FirstMenuSlideRight1";
        private const string FirstMenuSlideRight2Animation = "FirstMenuSlideRight2";
        private const string FirstMenuSlideLeft0Animation = "FirstMenuSlideLeft0";
        private const string FirstMenuSlideLeft1Animation = "FirstMenuSlideLeft1";
        private const string FirstMenuSlideLeft2Animation = "FirstMenuSlideLeft2";

        private const string SecondMenuSlideLeftAnimation = "SecondMenuSlideLeft";
        private const string SecondMenuSlideRightAnimation = "SecondMenuSlideRight";

        /// <summary>
        /// Closed-menu x of each affected element, the base from which the element is lerped.
        /// </summary>
        private Dictionary<Transform, float> initialAffectedElementsPositionsDict;
        /// <summary>
        /// Set by CloseSideMenu and cleared in OnEndSlide; while it is true, the island view
        /// handlers do nothing.
        /// </summary>
        private bool _isClosingOnTransition;
        /// <summary>
        /// Each slide releases this lock before taking a new one, so the menu holds at most one
        /// lock at a time.
        /// </summary>
        private InputLockObject _inputLock;
        public MainMenuStateType CurrentState { get; private set; }
        public bool IsDraggableUiOpen { get; private set; }
        public bool IsMenuOpened { get; private set; }
        /// <summary>
        /// Checks if Side menu is opened.
        /// </summary>
        public bool IsSideMenuOpen { get; private set; }
        public bool IsLeftMenuOpen { get; private set; }
        /// <summary>
        /// Opened fraction of the first page: 0 when its anchored x equals minus its width, and 1
        /// when x is 0.
        /// </summary>
        public float CurrentDraggableSlideProgress { get; private set; }
        public float DragSlideTime { get; private set; }

        public bool IsTabVisible { get; private set; }
        public bool IsProfileActive { get; private set; }
        public bool IsActiveSelf { get; private set; }

        private void Awake()
        {
            // Must run before any slide, because the GUI update reads these saved bases.
            // IsMenuOpened is still false here, so the current positions are stored as they are.
            SaveInitialPositionOfEffectedGuiElements();

            JellyServiceLocator.RegisterMainMenuTarget(this);

            IsSideMenuOpen = false;
            CurrentState = MainMenuStateType.Closed;
            IsTabVisible = true;            
        }

        private void Start()
        {
            // While the legacy input manager is modal, the open buttons' collider objects stay
            // off.
            JellyServiceLocator.InputManager.OnModalChange += OnLegacyInputManagerModalChange;
        }

        private void Update()
        {
            // During a clip the animator moves the first page, so progress is read again from its
            // position each frame to keep the camera and GUI elements in step.
            if (_isAnimating)
            {
                UpdateSlideProgress();
            }
        }        

        private void OnDestroy()
        {
            // Skips the unsubscription when the locator returns no input manager.
            if (JellyServiceLocator.InputManager != null)
            {
                JellyServiceLocator.InputManager.OnModalChange -= OnLegacyInputManagerModalChange;
            }
        }
        
        public void ShowSideMenuTab()
        {
            if (IsTabVisible) return;

            // The object is activated before StartCoroutine, because Unity cannot start a
            // coroutine on an inactive GameObject.
            gameObject.SetActive(true);

            ShowSideMenuTabStart.SafeInvoke();

            StartCoroutine(PlayAnimation(_firstMenuAnimator, FirstMenuSlideRight0Animation,
                onAnimationComplete: () =>
                {
                    IsTabVisible = true;
                    ShowSideMenuTabEnd.SafeInvoke();
                }));            
        }
        
        public void HideSideMenuTab(bool animate)
        {
            if (!IsTabVisible) return;

            HideSideMenuTabStart.SafeInvoke();

            StartCoroutine(PlayAnimation(_firstMenuAnimator, FirstMenuSlideLeft0Animation,
                onAnimationComplete: () =>
                {                    
                    IsTabVisible = false;
                    // Deactivating the object also stops any coroutines still running on it.
                    gameObject.SetActive(false);
                    HideSideMenuTabEnd.SafeInvoke();
                }));
        }
        
        public void OpenSideMenu(Action openEndCallback = null)
        {
            // Ignored while the menu is already open, while a clip plays, or during a scene
            // transition; closing uses the same guards.
            if (IsMenuOpened || _isAnimating || JellySingletonHolder<TransitionManager,TransitionManager>.Instance.IsTransitioning)
                return;

            StartCoroutine(OpenSideMenuInternal(openEndCallback));
        }

        public void CloseSideMenu(bool onTransition = false, Action closeEndCallback = null)
        {
            if (!IsMenuOpened || _isAnimating || JellySingletonHolder<TransitionManager,TransitionManager>.Instance.IsTransitioning)
                return;

            // Lets the island view handlers skip their work for a close that belongs to a
            // transition; OnEndSlide clears it again.
            _isClosingOnTransition = onTransition;
            StartCoroutine(CloseSideMenuInternal(closeEndCallback));
        }

        public void OpenSettingsMenu()
        {
            _secondPageController.SwitchToSettingsView();
            OpenSecondMenuPage(MainMenuStateType.SettingsOpened);
        }

        public void OpenMyPiratesMenu()
        {
            _secondPageController.SwitchToMyPirateAvatarsView();
            OpenSecondMenuPage(MainMenuStateType.MyPirateAvatarsOpened);
        }

        public void ReturnToSideMenuFromSecondPage()
        {
            // Works only from one of the two second-page states, and not while a clip plays.
            if (_isAnimating || (CurrentState != MainMenuStateType.SettingsOpened && CurrentState != MainMenuStateType.MyPirateAvatarsOpened))
                return;

            JellySingletonHolder<AudioManager,AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.UIClick);

            // IsMenuOpened is true here, so this slide raises SideMenuCloseStart.
            OnBeginSlide(MainMenuStateType.SideMenuOpened);

            if (CurrentState == MainMenuStateType.MyPirateAvatarsOpened)
            {
                JellyServiceLocator.GameplayEventBus.ReportMyPiratesmenuPageBeginClose();
            }

            // Both clips run at once. The second page slides out and then hides its pages, while
            // the first page slides back and its completion commits SideMenuOpened without
            // changing IsMenuOpened.
            StartCoroutine(PlayAnimation(_secondMenuAnimator, SecondMenuSlideLeftAnimation,
                onAnimationComplete: () =>
                {
                    _secondPageController.ClosePage();
                }));

            StartCoroutine(PlayAnimation(_firstMenuAnimator, FirstMenuSlideLeft2Animation, onAnimationComplete: () =>
            {
                OnEndSlide(IsMenuOpened, MainMenuStateType.SideMenuOpened);
            }));
        }

        #region Private Methods

        private void OnLegacyInputManagerModalChange(bool isModal)
        {
            // Colliders go off when input becomes modal and come back with no delay when it stops
            // being modal.
            EnableOpenButtonColliders(!isModal);
        }

        private void OpenSecondMenuPage(MainMenuStateType newState)
        {
            // Second pages open only from the plain side menu state.
            if (_isAnimating || CurrentState != MainMenuStateType.SideMenuOpened)
                return;

            OnBeginSlide(newState);

            // The first page slides out of view while the second page slides in; only the second
            // clip's completion commits the new state.
            StartCoroutine(PlayAnimation(_firstMenuAnimator, FirstMenuSlideRight2Animation));
            StartCoroutine(PlayAnimation(_secondMenuAnimator, SecondMenuSlideRightAnimation, onAnimationComplete: () =>
            {
                OnEndSlide(IsMenuOpened, newState);
            }));
        }
        #endregion

        #region Slide Menu



        public void OnBeginDrag(BaseEventData eventData)
        {
            if (JellySingletonHolder<TransitionManager,TransitionManager>.Instance.IsTransitioning)
                return;

            _isDragging = true;

            // Disabled so the animator does not overwrite the anchored position that OnDrag sets
            // by hand.
            _firstMenuAnimator.enabled = false;

            IsDraggableUiOpen = true;

            // The target state is the opposite of the current open state.
            OnBeginSlide(IsSideMenuOpen ? MainMenuStateType.Closed : MainMenuStateType.SideMenuOpened);
        }

        public void OnDrag(BaseEventData eventData)
        {
            if (JellySingletonHolder<TransitionManager,TransitionManager>.Instance.IsTransitioning)
                return;

            PointerEventData pointerEventData = (PointerEventData)eventData;

            // Measured from where the press began rather than from the last frame, so each drag
            // step sets an absolute position.
            Vector2 deltaPointerPosition = pointerEventData.position - pointerEventData.pressPosition;

            // Drags toward the side where the menu already rests are ignored: a right drag on an
            // open menu, or a left drag on a closed one.
            if ((IsSideMenuOpen && deltaPointerPosition.x >= 0) || (!IsSideMenuOpen && deltaPointerPosition.x <= 0))
                return;

            // With a width of 600, a closed menu dragged 150 right gives x = 150 - 600 = -450 and
            // progress 0.25. An open menu dragged 150 left gives x = -150 and progress 0.75.
            float clampedDragDelta = Mathf.Clamp(deltaPointerPosition.x, -_firstMenuRectTransform.rect.width, _firstMenuRectTransform.rect.width);
            _firstMenuRectTransform.anchoredPosition = new Vector2(IsSideMenuOpen ? clampedDragDelta : clampedDragDelta - _firstMenuRectTransform.rect.width, 0f);

            UpdateSlideProgress();
        }

        public void OnEndDrag()
        {
            if (!_isDragging)
                return;

            // Re-enabled so the snap clip below can move the page again.
            _firstMenuAnimator.enabled = true;

            float openedPercentage = Mathf.InverseLerp(-_firstMenuRectTransform.rect.width, 0f, _firstMenuRectTransform.anchoredPosition.x);
            // The menu snaps to the nearer side; exactly half open snaps closed.
            bool isOpened = openedPercentage > 0.5f;

            // Progress jumps to its end value at once, and Update reads it again from the position
            // while the snap clip plays.
            CurrentDraggableSlideProgress = isOpened ? 1 : 0;
            _isDragging = false;

            EndDragInternal(isOpened, openedPercentage);
        }

        private void EndDragInternal(bool isOpened, float openedPercentage)
        {
            string animationName = isOpened ? FirstMenuSlideRight1Animation : FirstMenuSlideLeft1Animation;
            // The clip starts part way through. Released at 0.7 open, the open clip starts at 0.7;
            // released at 0.3, the close clip also starts at 0.7.
            float normalizedTime = isOpened ? openedPercentage : (1.0f - openedPercentage);

            StartCoroutine(PlayAnimation(_firstMenuAnimator, animationName, normalizedTime: normalizedTime));
            // Both coroutines follow the first page's animator state each frame until its
            // normalized time reaches 1.
            StartCoroutine(AnimateMainCamera());
            StartCoroutine(AnimateGui());

            IsDraggableUiOpen = isOpened;
            // The state is committed at release, while the snap clip is still playing.
            OnEndSlide(isOpened, isOpened ? MainMenuStateType.SideMenuOpened : MainMenuStateType.Closed);
        }

        private void SaveInitialPositionOfEffectedGuiElements()
        {
            // The first call builds the dictionary, and later calls overwrite the stored bases.
            if (initialAffectedElementsPositionsDict == null)
            {
                initialAffectedElementsPositionsDict = new Dictionary<Transform, float>();

                foreach (var affectedElement in _affectedGuiElemens)
                {
                    // An open menu has already shifted the element by the full offset, so
                    // subtracting the offset gives the closed-state base.
                    float initialPosition = IsMenuOpened ? affectedElement.localPosition.x - _xAdditionToAffectedGuiElements : affectedElement.localPosition.x;
                    initialAffectedElementsPositionsDict.Add(affectedElement,initialPosition);
                }
            }
            else
            {
                foreach (var affectedElement in _affectedGuiElemens)
                {
                    float initialPosition = IsMenuOpened ? affectedElement.localPosition.x - _xAdditionToAffectedGuiElements : affectedElement.localPosition.x;
                    initialAffectedElementsPositionsDict[affectedElement] = initialPosition;
                }
            }
        }

        private void UpdateSlideProgress()
        {
            // InverseLerp clamps, so positions beyond either end give 0 or 1.
            CurrentDraggableSlideProgress = Mathf.InverseLerp(-_firstMenuRectTransform.rect.width, 0f, _firstMenuRectTransform.anchoredPosition.x);
            
            SideMenuSlideValueChanged.SafeInvoke(CurrentDraggableSlideProgress);

            SetCameraPositionXAccordingSlideValue();
            SetAffectedGuiElementsPositionAccordingCurrentSlideValue();
        }

        #endregion

        #region Animations
        private IEnumerator PlayAnimation(Animator animator, string animationName, Action onAnimationStart = null, Action onAnimationComplete = null, int layer = 0, float normalizedTime = 0)
        {
            _isAnimating = true;

            animator.Play(animationName, layer, normalizedTime);

            //wait for animation state to be changed
            yield return null;

            onAnimationStart.SafeInvoke();

            var animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
            // The wait is the state's full length in seconds; a later starting normalizedTime does
            // not shorten it.
            var clipLength = animatorStateInfo.length;

            yield return new WaitForSeconds(clipLength);

            // Cleared before the callback runs, so the callback can start another slide without
            // being blocked.
            _isAnimating = false;

            onAnimationComplete.SafeInvoke();
        }

        private IEnumerator OpenSideMenuInternal(Action openEndCallback = null)
        {
            // When run from WaitDraggableSlideOpen or the switch coroutines, this skips
            // OpenSideMenu's guards.
            OnBeginSlide(MainMenuStateType.SideMenuOpened);
            yield return StartCoroutine(PlayAnimation(_firstMenuAnimator, FirstMenuSlideRight1Animation));
            // OnBeginSlide set this flag to true. If another slide ended closed while this clip
            // played, the open is not committed.
            if (!IsDraggableUiOpen)
            {                
                yield break;
            }

            OnEndSlide(true, MainMenuStateType.SideMenuOpened, openEndCallback);
        }

        private IEnumerator AnimateMainCamera()
        {
            float normalizedAnimationTime = 0f;
            while (normalizedAnimationTime < 1f)
            {
                // The camera is updated before the animator time is read, so one more update runs
                // on the frame the clip ends.
                yield return null;
                SetCameraPositionXAccordingSlideValue();
                normalizedAnimationTime = _firstMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            }
        }

        private void SetCameraPositionXAccordingSlideValue()
        {
            // With the default limits, the yaw is 270 at progress 0, 262.5 at 0.5 and 255 at 1;
            // pitch and roll stay unchanged.
            float cameraRotateY = Mathf.Lerp(_cameraRotateYMax, _cameraRotateYMin, CurrentDraggableSlideProgress);
            Camera.main.transform.localRotation = Quaternion.Euler(Camera.main.transform.localRotation.eulerAngles.x, cameraRotateY, Camera.main.transform.localRotation.eulerAngles.z);
        }

        private IEnumerator AnimateGui()
        {
            float normalizedAnimationTime = 0f;
            while (normalizedAnimationTime < 1f)
            {
                yield return null;
                SetAffectedGuiElementsPositionAccordingCurrentSlideValue();
                normalizedAnimationTime = _firstMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            }
        }

        private void SetAffectedGuiElementsPositionAccordingCurrentSlideValue()
        {
            // Does nothing until Awake has saved the bases.
            if (initialAffectedElementsPositionsDict == null)
            {
                return;
            }

            foreach (var affectedElement in _affectedGuiElemens)
            {
                float initialXPosition = initialAffectedElementsPositionsDict[affectedElement];
                float destinationPosition = initialXPosition + _xAdditionToAffectedGuiElements;
                // With a base of 100, the default offset of 400 and progress 0.25, the element's x
                // becomes 200.
                float position = Mathf.Lerp(initialXPosition, destinationPosition, CurrentDraggableSlideProgress);
                affectedElement.localPosition = new Vector3(position, affectedElement.localPosition.y, affectedElement.localPosition.z);
            }
        }

        private IEnumerator CloseSideMenuInternal(Action closeEndCallback = null)
        {
            OnBeginSlide(MainMenuStateType.Closed);
            yield return StartCoroutine(PlayAnimation(_firstMenuAnimator, FirstMenuSlideLeft1Animation));
            // Unlike opening, a close is committed whatever happens while its clip plays.
            OnEndSlide(false, MainMenuStateType.Closed, closeEndCallback);
        }
        #endregion

        #region Coroutines
        private void OnBeginSlide(MainMenuStateType newState)
        {
            JellyServiceLocator.GameplayEventBus.ReportMenuDragBegin();

            // IsMenuOpened still holds the state from before this slide, so the open-start event
            // fires only when the slide starts from closed.
            if (IsMenuOpened)
                SideMenuCloseStart.SafeInvoke(newState);
            else
                SideMenuOpenStart.SafeInvoke(newState);

            // The old lock is released before a new UGuiOnly lock is taken, so only UI input gets
            // through while a slide runs.
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
            _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, name, "Opening main menu"));

            JellySingletonHolder<GUIManager,GUIManager>.Instance.HideNavigationButtons();
            IsDraggableUiOpen = true;

            // Both handlers read the open flags as they were before this slide.
            HandleMyIslandViewOnSlideBegin();
            HandleSlotMachineOnSlideStart();
        }

        private void OnEndSlide(bool isMenuOpened, MainMenuStateType newState, Action onSlideEndCallback = null)
        {
            // All the open flags are taken from the single isMenuOpened value.
            CurrentState = newState;
            IsMenuOpened = isMenuOpened;
            IsSideMenuOpen = isMenuOpened;
            IsDraggableUiOpen = isMenuOpened;
            JellyServiceLocator.GameplayEventBus.ReportMenuDragEnd(isMenuOpened);
            _closeArea.SetActive(isMenuOpened);

            JellyServiceLocator.InputManager.UnlockInput(_inputLock);

            // An open menu keeps a UGuiOnly lock; a closed menu holds none.
            if (IsMenuOpened)
                _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, name, "main menu opened"));

            HandleMyIslandViewOnSlideEnd();
            HandleSlotMachineOnSlideEnd();

            // Cleared before the events and the callback run, so a close started from them counts
            // as a transition close only if it sets the flag again.
            _isClosingOnTransition = false;

            if (IsSideMenuOpen)
            {
                SideMenuOpened.SafeInvoke(CurrentState);
            }
            else
            {
                SideMenuClosed.SafeInvoke(CurrentState);
            }

            onSlideEndCallback.SafeInvoke();
        }

        private void HandleSlotMachineOnSlideStart()
        {
            if (JellySingletonHolder<TransitionManager,TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.SlotMachine)
                return;

            // IsSideMenuOpen still holds the pre-slide value, so the countdown hides only when a
            // slide starts from closed.
            if (!IsSideMenuOpen && _tokenCountdown.Fader.IsVisible)
            {
                _tokenCountdown.Hide();
            }
        }

        private void HandleSlotMachineOnSlideEnd()
        {
            if (JellySingletonHolder<TransitionManager,TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.SlotMachine)
                return;

            // The countdown comes back only when the menu ends closed outside a transition and the
            // countdown is not already visible.
            if (!IsMenuOpened && !_tokenCountdown.Fader.IsVisible && !JellySingletonHolder<TransitionManager,TransitionManager>.Instance.IsTransitioning)
            {
                StartCoroutine(_tokenCountdown.Show());
            }
        }

        private void HandleMyIslandViewOnSlideBegin()
        {
            if (JellySingletonHolder<TransitionManager,TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.MyIslandView || 
                JellySingletonHolder<TransitionManager,TransitionManager>.Instance.IsTransitioning || _isClosingOnTransition)
                return;

            // The finished-island panel and its popup are hidden only if the panel is showing, but
            // the island name is always hidden.
            if (JellySingletonHolder<GUIManager,GUIManager>.Instance.FinishedIsland.IsVisible)
            {
                JellySingletonHolder<GUIManager,GUIManager>.Instance.HideFinishIsland();
                JellySingletonHolder<ActionPopupManager,ActionPopupManager>.Instance.Hide();
            }
            JellySingletonHolder<IslandNameView,IslandNameView>.Instance.Hide(false);

        }

        private void HandleMyIslandViewOnSlideEnd()
        {
            if (JellySingletonHolder<TransitionManager,TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.MyIslandView || 
                JellySingletonHolder<TransitionManager,TransitionManager>.Instance.IsTransitioning || _isClosingOnTransition)
                return;

            // The island name comes back only when the menu is closed, the name view is not
            // already open, the island is not finished and the shop panel is closed.
            if (!IsSideMenuOpen && 
                !JellySingletonHolder<IslandNameView,IslandNameView>.Instance.IsOpen && 
                !JellySingletonHolder<IslandManager,IslandManager>.Instance.DidFinishIsland &&
                !JellySingletonHolder<IslandShop,IslandShop>.Instance.DraggbleUI.IsOpen)
            {
                StartCoroutine(
                    JellySingletonHolder<IslandNameView,IslandNameView>.Instance.Show(JellySingletonHolder<GameManager,GameManager>.Instance.PlayerMetadata));
            }

            if (!IsSideMenuOpen)
            {
                // Closing re-enables the shop's collider. A finished island shows its panel
                // instead of the name, and finishing the last island also shows a final message.
                JellySingletonHolder<IslandShop,IslandShop>.Instance.GetComponent<Collider>().enabled = true;
                
                if (JellySingletonHolder<IslandManager,IslandManager>.Instance.DidFinishIsland)
                {
                    JellySingletonHolder<GUIManager,GUIManager>.Instance.ShowFinishIsland();

                    if (JellySingletonHolder<IslandManager,IslandManager>.Instance.DidFinishMaxIsland)
                    {
                        JellySingletonHolder<GUIManager,GUIManager>.Instance.ShowFinalIslandMessage();
                    }
                }
            }
        }

        private IEnumerator OpenSideMenuFollowedByMyPiratesMenu()
        {
            // OpenSideMenuInternal skips OpenSideMenu's guards. The second page opens after it
            // completes, but only if the state is then SideMenuOpened.
            yield return JellySingletonHolder<GameManager,GameManager>.Instance.StartCoroutineHelper(OpenSideMenuInternal());
            OpenMyPiratesMenu();
        }

        private IEnumerator OpenSideMenuFollowedBySettingsMenu()
        {
            yield return JellySingletonHolder<GameManager,GameManager>.Instance.StartCoroutineHelper(OpenSideMenuInternal());
            OpenSettingsMenu();
        }

        private IEnumerator EnableOpenButtonCollidersInternal(bool isEnabled, float delay = 0)
        {
            yield return new WaitForSeconds(delay);
            foreach (var colliderObject in _sideMenuColliders)
            {
                colliderObject.SetActive(isEnabled);
            }
        }
        #endregion

        #region Interface Methods

        public void AddLockedIslandsNotification()
        {            
        }

        public void EnableOpenButtonColliders(bool isEnabled, float delay = 0)
        {
            // Coroutines cannot start on an inactive GameObject, so the call is dropped while this
            // object is inactive.
            if (!gameObject.activeSelf)
            {
                return;
            }

            StartCoroutine(EnableOpenButtonCollidersInternal(isEnabled, delay));
        }

        #region Slide Menu

        public void DraggableSlide(bool isOpen)
        {
            if (isOpen)
            {
                OpenSideMenu();
            }
            else
            {
                CloseSideMenu();
            }
        }


        public IEnumerator WaitDraggableSlideOpen()
        {
            // Skips OpenSideMenu's guards, so it runs even while a clip plays.
            yield return StartCoroutine(OpenSideMenuInternal());
        }

        public IEnumerator WaitDraggableSlideClose()
        {
            // During an animation or a drag, this waits for the running slide to settle, and
            // closes only if it settled open.
            if (_isAnimating || _isDragging)
            {
                while (_isAnimating || _isDragging)
                {
                    yield return null;
                }

                // Lets a slide that just finished commit its state first.
                yield return null;

                if (IsDraggableUiOpen)
                {
                    yield return StartCoroutine(CloseSideMenuInternal());
                }
            }
            else
            {
                // With no slide running, the close starts at once without checking IsMenuOpened.
                yield return StartCoroutine(CloseSideMenuInternal());
            }
        }
        #endregion

        public void UpdateSpinsAmount(int spinsAmount)
        {
            _firstPageController.UpdateSpinsAmount(spinsAmount);
        }

        public void SetActive(bool isActive)
        {
            // Only records the flag; the GameObject's active state is left unchanged.
            IsActiveSelf = isActive;
        }

        public void SwitchToEditProfile()
        {
            JellySingletonHolder<GameManager,GameManager>.Instance.StartCoroutineHelper(OpenSideMenuFollowedByMyPiratesMenu());
        }

        public void SwitchToSettings()
        {
            JellySingletonHolder<GameManager,GameManager>.Instance.StartCoroutineHelper(OpenSideMenuFollowedBySettingsMenu());
        }

        public void SetPlayerName(string playerName)
        {
            _firstPageController.SetPlayerName(playerName);
            _secondPageController.SetPlayerName(playerName);
        }

        public void UpdateStarsAmount(int starsAmount)
        {
            _firstPageController.UpdateStarsAmount(starsAmount);
            _secondPageController.UpdateStarsAmount(starsAmount);
        }

        public void UpdatePlayerCash(int cashAmount)
        {
            _firstPageController.UpdatePlayerCash(cashAmount);
            _secondPageController.UpdatePlayerCash(cashAmount);
        }

        public void SetPlayerProfile(SimplePlayer player, bool displayCrown, bool ribbonEnabled = true, bool showName = true)
        {

        }

        public void EnableProfileShield(int shieldsIndex, bool isEnabled)
        {
        }

        /// <summary>
        /// Uses the same guards as CloseSideMenu, and never marks the close as part of a
        /// transition.
        /// </summary>
        public void Close()
        {
            CloseSideMenu();
        }

        #endregion
    }
}
