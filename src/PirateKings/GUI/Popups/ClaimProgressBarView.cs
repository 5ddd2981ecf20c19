/*
 * Claim bar UI driven by the Animator on the same object. A visibility bool slides the bar, a
 * powerup bool and a trigger drive powered-up mode and the purchase button's hide. State
 * behaviours report when the hidden state is entered or exited and when the button hide ends. Two
 * parallel bars, regular and powered-up, share one gold text and fill API that routes by
 * _isInPoweredUpMode. Two ValueToTween tweeners feed animated values into the active bar. Awake
 * wires the behaviours and tweeners and OnDestroy unwires them. Events tell listeners about
 * showing, hiding, claiming and purchasing.
 */
using System;
using MideRel.Extensions;
using PirateKings.Framework.Behaviours;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;

namespace PirateKings.GUI.Popups {
    /// <summary>
    /// Awake calls GetComponent&lt;Animator&gt; and uses the result at once, so the component must
    /// be on the object.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class ClaimProgressBarView : global::strange.extensions.mediation.impl.View {

        /// <summary>
        /// These strings must match the parameter names in the claim bar's animator controller.
        /// </summary>
        private const string IS_CLAIM_PROGRESS_BAR_VISIBLE_VARIABLE_NAME = "is_visible";
        private const string IS_POWERUP_ACTIVE_VARIABLE_NAME = "is_powerup_active";
        private const string HIDE_PURCHASE_POWERUP_BUTTON_TRIGGER_NAME = "hide_purchase_powerup_button";

        /// <summary>
        /// These state names are played on layer 0 of the claim button's own animator.
        /// </summary>
        private const string CLAIM_BUTTON_CLAIM_SATE_ANIMATION_NAME = "ClaimStateAnim";
        private const string CLAIM_BUTTON_DEFAULT_STATE_ANIMATION_NAME = "Normal";

        #region Serialized fields
        [SerializeField] private GameObject _regularProgressBarContainer;

        // normal variables
        [SerializeField] private TextMeshProUGUI _regularCurrentGoldAmount;

        [SerializeField] private Image _regularFillProgressImage;

        // purchase button
        [SerializeField] private GameObject _purchasePowerupButtonContainer;
        [SerializeField] private UnityEngine.UI.Button _purchasePowerupButton;

        [SerializeField] private Sprite _emptyPurchaseButtonSprite;

        [SerializeField] private ParticleSystem _purchaseButtonBecameEmptyParticles;

        [SerializeField] private TextMeshProUGUI _multiplierTmText;

        [SerializeField] private GameObject _poweredUpProgressBarContainer;

        // powered up variables
        [SerializeField] private TextMeshProUGUI _poweredUpCurrentGoldAmount;

        [SerializeField] private Image _poweredUpFillProgressImage;

        // common variables
        [SerializeField] private TextMeshProUGUI _goldRateText;

        [SerializeField] private TextMeshProUGUI _goldCapacityText;

        [SerializeField] private UnityEngine.UI.Button _claimButton;

        [SerializeField] private GameObject _disabeldClaimButton;

        [SerializeField] private Animator _claimButtonAnimator;

        [SerializeField] private GameObject _tutorialHandGameObject;

        [SerializeField] private ValueToTween _goldFillProgressTweener;

        [SerializeField] private ValueToTween _currentGoldAmountTweener;

        [SerializeField] private GameObject _layoutRoot;

        /// <summary>
        /// Defaults to 2 seconds. It is exposed through ClaimAnimationTime, while
        /// ShowClaimSuccessAnimation takes its duration as an argument.
        /// </summary>
        [SerializeField] private float _claimAnimationTime = 2;

        [SerializeField] private ParticleSystem _pickAxeExplosionParticles;
        #endregion

        #region Private fields
        private Animator _claimBarAnimator;

        private RectTransform _claimButtonRectTransform;

        /// <summary>
        /// Defaults to false, so the regular widgets are used until TurnPoweredUpProgressBarOn
        /// runs.
        /// </summary>
        private bool _isInPoweredUpMode;

        /// <summary>
        /// Set by HidePurchaseButtonWithAnimation. A second call before the hide ends replaces it,
        /// so only the latest callback runs.
        /// </summary>
        private Action _purchaseButtonHideEndCallback;
        #endregion

        #region Events
        public event Action BeforeShow;
        public event Action BeforeHide;
        public event Action ClaimButtonPressed;

        public event Action PurchasePowerupButtonClicked;
        #endregion

        /// <summary>
        /// Awake expects both state behaviours on the controller, while OnDestroy checks them for
        /// null. Entering the hidden state deactivates the layout, and exiting it reactivates the
        /// layout.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            _claimBarAnimator = GetComponent<Animator>();
            ClaimBarHiddenBehaviour claimBarHiddenBehaviour = _claimBarAnimator.GetBehaviour<ClaimBarHiddenBehaviour>();
            claimBarHiddenBehaviour.StateEntered += OnClaimBarSlideDown;
            claimBarHiddenBehaviour.StateExited += BeforeClaimBarSlideUp;

            BuyFasterMinersButtonHideEnd buyFasterMinersButtonHideEndBehaviour = _claimBarAnimator.GetBehaviour<BuyFasterMinersButtonHideEnd>();
            buyFasterMinersButtonHideEndBehaviour.ButtonIsHidden -= OnPurchaseButtonBecameHidden;
            buyFasterMinersButtonHideEndBehaviour.ButtonIsHidden += OnPurchaseButtonBecameHidden;

            _claimButtonRectTransform = _claimButton.GetComponent<RectTransform>();
            _goldFillProgressTweener.OnValueChanged += OnGoldFillProgressTweenerValueChanged;
            _goldFillProgressTweener.OnTweenComplete += OnGoldFillProgressTweenerComplete;

            _currentGoldAmountTweener.OnValueChanged += OnCurrentGoldAmountTweenerValueCanged;

            // The layout starts inactive whatever the scene setup is. SlideUp brings it back
            // through BeforeClaimBarSlideUp.
            HideClaimBar();
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            ClaimBarHiddenBehaviour claimBarHiddenBehaviour = _claimBarAnimator.GetBehaviour<ClaimBarHiddenBehaviour>();
            if (claimBarHiddenBehaviour != null) {
                claimBarHiddenBehaviour.StateEntered -= OnClaimBarSlideDown;
                claimBarHiddenBehaviour.StateExited -= BeforeClaimBarSlideUp;
            }

            BuyFasterMinersButtonHideEnd buyFasterMinersButtonHideEndBehaviour = _claimBarAnimator.GetBehaviour<BuyFasterMinersButtonHideEnd>();
            if (buyFasterMinersButtonHideEndBehaviour != null) {
                buyFasterMinersButtonHideEndBehaviour.ButtonIsHidden -= OnPurchaseButtonBecameHidden;
            }

            _goldFillProgressTweener.OnValueChanged -= OnGoldFillProgressTweenerValueChanged;
            _goldFillProgressTweener.OnTweenComplete -= OnGoldFillProgressTweenerComplete;

            _currentGoldAmountTweener.OnValueChanged -= OnCurrentGoldAmountTweenerValueCanged;
        }

        public void SetMultiplierText(float multiplier) {
            // Uses default float formatting: 2 shows "x2" and 1.5 shows "x1.5".
            _multiplierTmText.text = string.Format("x{0}", multiplier);
        }

        public void SwitchPurchaseButtonToEmpty() {
            _purchaseButtonBecameEmptyParticles.gameObject.SetActive(true);
            _purchasePowerupButton.image.sprite = _emptyPurchaseButtonSprite;
        }

        private void HideClaimBar() {
            _layoutRoot.SetActive(false);
        }

        private void ShowClaimBar() {
            _layoutRoot.SetActive(true);
        }

        public void TurnHandAnimationOn() {
            _tutorialHandGameObject.SetActive(true);
        }

        public void TurnHandAnimationOff() {
            _tutorialHandGameObject.SetActive(false);
        }

        public void SetGoldProgressPercentage(float percentage) {
            // This writes to the active bar only. Unity clamps fillAmount to the range 0 to 1.
            CurrentFillProgressImage.fillAmount = percentage;
        }

        public void UpdateClaimButtonState(float percentage) {
            // The claim state starts at a full bar: 0.99 plays "Normal" and 1.0 plays
            // "ClaimStateAnim".
            bool claimButtonAnimatorShouldBeEnabled = percentage >= 1f;
            if (claimButtonAnimatorShouldBeEnabled) {
                _claimButtonAnimator.Play(CLAIM_BUTTON_CLAIM_SATE_ANIMATION_NAME, 0);
            } else {
                _claimButtonAnimator.Play(CLAIM_BUTTON_DEFAULT_STATE_ANIMATION_NAME, 0);
            }
        }

        public void SetCurrentGoldAmount(string currentGoldAmount) {
            CurrentGoldAmountTmText.text = currentGoldAmount;
        }

        public void SetGoldRate(string goldRate) {
            _goldRateText.text = goldRate;
        }

        public void SetGoldCapacity(string goldCapacity) {
            _goldCapacityText.text = goldCapacity;
        }

        public void EnableClaimButton() {
            _claimButton.gameObject.SetActive(true);
            _disabeldClaimButton.gameObject.SetActive(false);
        }

        public void DisableClaimButton() {
            _claimButton.gameObject.SetActive(false);
            _disabeldClaimButton.gameObject.SetActive(true);
        }

        public void SetClaimButtonInterractable(bool interractable) {
            _claimButton.interactable = interractable;
        }

        public void SlideDown() {
            // IsVisible reads the animator bool, so this acts only when the bar was requested
            // visible. BeforeHide fires before the bool changes.
            if (IsVisible) {
                BeforeHide.SafeInvoke();
                _claimBarAnimator.SetBool(IS_CLAIM_PROGRESS_BAR_VISIBLE_VARIABLE_NAME, false);
            }
        }

        public void SlideUp() {
            // Already requested visible means nothing happens. Otherwise BeforeShow fires before
            // the bool is set, and leaving the hidden state reactivates the layout.
            if (IsVisible) {
                return;
            }

            BeforeShow.SafeInvoke();
            _claimBarAnimator.SetBool(IS_CLAIM_PROGRESS_BAR_VISIBLE_VARIABLE_NAME, true);
        }

        public void OnClaimButtonPressed() {
            ClaimButtonPressed.SafeInvoke();
        }

        public void ShowClaimSuccessAnimation(float animationTime) {
            // Tweens the active bar's fill from its current value to 0 over animationTime with an
            // elastic ease. Each tween step goes through OnGoldFillProgressTweenerValueChanged
            // into SetGoldProgressPercentage.
            GoldFillProgressTweener.Play(CurrentFillProgressImage.fillAmount, 0, animationTime, Easing.EaseType.EaseInOutElastic);;
        }

        void OnGoldFillProgressTweenerValueChanged(float value) {
            SetGoldProgressPercentage(value);
        }

        void OnGoldFillProgressTweenerComplete() {
           
        }

        void OnCurrentGoldAmountTweenerValueCanged(float value) {
            // The value is rounded, then formatted with group separators: 1234.6 shows "$1,235".
            CurrentGoldAmountTmText.text = string.Format("${0:n0}", Mathf.RoundToInt(value));
        }

        void OnClaimBarSlideDown() {
            HideClaimBar();
        }

        void BeforeClaimBarSlideUp() {
            ShowClaimBar();
        }

        void OnPurchaseButtonBecameHidden() {
            // The stored callback is not cleared after it runs.
            _purchaseButtonHideEndCallback.SafeInvoke();
        }
        
        #region Powered up progress bar methods

        /// <summary>
        /// The mode flag, the containers and the animator bool change together, so text and fill
        /// routing match what is visible.
        /// </summary>
        public void TurnNonPoweredUpProgressBarOn() {
            _isInPoweredUpMode = false;
            _regularProgressBarContainer.SetActive(true);
            _poweredUpProgressBarContainer.SetActive(false);

            _claimBarAnimator.SetBool(IS_POWERUP_ACTIVE_VARIABLE_NAME, false);
        }

        public void TurnPoweredUpProgressBarOn() {
            _isInPoweredUpMode = true;
            _regularProgressBarContainer.SetActive(false);
            _poweredUpProgressBarContainer.SetActive(true);

            _claimBarAnimator.SetBool(IS_POWERUP_ACTIVE_VARIABLE_NAME, true);
        }

        public void PlayPickAxeExplosionEffect() {
            _pickAxeExplosionParticles.Play(true);
        }
        #endregion

        public void TurnOnPurchasePowerupButton() {
            _purchasePowerupButtonContainer.SetActive(true);
        }

        public void TurnOffPurchaseButton() {
            _purchasePowerupButtonContainer.SetActive(false);
        }

        public void OnPurchasePowerupButtonClick() {
            PurchasePowerupButtonClicked.SafeInvoke();
        }

        public void HidePurchaseButtonWithAnimation(Action callback) {
            // The callback is stored before the trigger fires, so it is in place when the hide-end
            // behaviour reports.
            _purchaseButtonHideEndCallback = callback;
            _claimBarAnimator.SetTrigger(HIDE_PURCHASE_POWERUP_BUTTON_TRIGGER_NAME);
        }

        public void SetPurchasePowerupButtonInterractable(bool isInterractable) {
            _purchasePowerupButton.interactable = isInterractable;
        }


        // powered up bar UI references
        private TextMeshProUGUI CurrentGoldAmountTmText {
            // Gold text writes go to the powered-up label in powered-up mode, and to the regular
            // label otherwise.
            get {
                if (_isInPoweredUpMode) {
                    return _poweredUpCurrentGoldAmount;
                }

                return _regularCurrentGoldAmount;
            }
        }

        private Image CurrentFillProgressImage {
            // The fill image is chosen the same way. SetGoldProgressPercentage, FillProgress and
            // the claim tween all go through this property.
            get {
                if (_isInPoweredUpMode) {
                    return _poweredUpFillProgressImage;
                }

                return _regularFillProgressImage;
            }
        }

        public bool IsHandAnimationOn {
            get { return _tutorialHandGameObject.activeSelf; }
        }

        public Vector3 ClaimButtonPosition {
            // The claim button's world position, read from its RectTransform.
            get { return _claimButtonRectTransform.transform.position; }
        }

        public float ClaimAnimationTime {
            get { return _claimAnimationTime; }
        }

        public ValueToTween GoldFillProgressTweener {
            get { return _goldFillProgressTweener; }
        }

        public ValueToTween GoldAmountTweener {
            get { return _currentGoldAmountTweener; }
        }

        public float FillProgress {
            get { return CurrentFillProgressImage.fillAmount; }
        }

        public bool IsVisible {
            // This reflects the last requested visibility, not how far the slide animation has
            // progressed.
            get { return _claimBarAnimator.GetBool(IS_CLAIM_PROGRESS_BAR_VISIBLE_VARIABLE_NAME); }
        }
    }
}
