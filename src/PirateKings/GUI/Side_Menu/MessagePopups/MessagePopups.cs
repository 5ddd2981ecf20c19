/*
 * Base class plus three concrete message popups. Show marks the popup as initializing and asks the
 * subclass's InternalShow to fill its content. A false result closes the popup with Error;
 * otherwise input is made modal to the popup, the base show and fade-in run, and the scale tween
 * starts. Close is ignored until that setup ends. After that it logs analytics, runs the
 * out-of-spins follow-ups and fades out, and OnFadedOut then raises OnPopupClosed, may prompt for
 * Facebook and shows queued popups. The out-of-spins popup prices a shop package and counts down
 * to the next spin; out of cash prices one product; session expired adds no content.
 */
using Fabric.Crashlytics;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using MideRel.Utils;
using TMPro;
using MideRel;

namespace PirateKings.GUI.Side_Menu.MessagePopups
{
    [RequireComponent(typeof(ValueToTween))]
    public abstract class AbstractMessagePopup : Popup
    {
        /// <summary>
        /// Raised from OnFadedOut, after the fade-out has completed and the base popup has closed.
        /// </summary>
        public event Action OnPopupClosed;

        [SerializeField]
        private GUIFader _fadingObject;

        public MessagePopup.PopupType CurrentPopupType { get; private set; }

        private ValueToTween _scalingTween;
        private Transform _transform;

        private Vector3 _currentScale;

        /// <summary>
        /// Set from the start of Show until the tween starts, or until InternalShow fails. While it
        /// is set, Close returns without doing anything.
        /// </summary>
        private bool _isShowInitializing;

        protected override void Awake()
        {
            base.Awake();

            _scalingTween = GetComponent<ValueToTween>();
            _scalingTween.OnValueChanged = OnScaleTweenValueChanged;

            _transform = transform;
            _currentScale = _transform.localScale;
        }

        /// <summary>
        /// Only while the popup is open does this route the event to CloseClicked and return true;
        /// when it is closed it returns false and does nothing.
        /// </summary>
        protected override bool GotCloseEvent()
        {
            if (!IsOpen)
            {
                return false;
            }

            CloseClicked();

            return true;
        }

        private void OnScaleTweenValueChanged(float currentValue)
        {
            _currentScale.x = _currentScale.y = currentValue;
            _transform.localScale = _currentScale;
        }

        /// <summary>
        /// The type is set before InternalShow because Close and the out-of-spins handling branch
        /// on it.
        /// </summary>
        public IEnumerator Show(MessagePopup.PopupType popupType, bool disableInput, float showTime = -1, params object[] param)
        {
            this.CurrentPopupType = popupType;

            _isShowInitializing = true;
            gameObject.SetActive(true);

            bool wasShowValid = InternalShow(param);
            if (!wasShowValid)
            {
                // The flag is cleared first because Close ignores calls while it is set; without
                // this, a failed popup would stay open.
                _isShowInitializing = false;
                Close(AnalyticsManager.ExtraData.Error);
                yield break;
            }

            JellyServiceLocator.InputManager.SetModal(new GameObject[] { gameObject });

            yield return BaseShowCaller(disableInput, showTime);
            yield return StartCoroutine(_fadingObject.FadeIn());

            try
            {
                _scalingTween.Play(0.5f, 1, 0.2f, Easing.EaseType.OutBack);
            }
            catch
            {
                // Sometimes ValueToTween throws exception. It's an engine bug. this is just a protection.
                transform.localScale = Vector3.one;
            }
            _isShowInitializing = false;
        }

        /// <summary>
        /// Subclasses fill their content here and return false when it cannot be shown, which makes
        /// Show close the popup with Error.
        /// </summary>
        protected abstract bool InternalShow(params object[] param);

        /// <summary>
        /// While Show is still setting up, this does nothing, for example when the spin countdown
        /// ticks during the fade-in. Otherwise the base popup closes at once, while the fade-out
        /// runs and OnFadedOut finishes later.
        /// </summary>
        public void Close(AnalyticsManager.ExtraData actionTaken, AnalyticsPopupData analyticsPopupData = null)
        {
            if (_isShowInitializing)
            {
                return;
            }

            JellyServiceLocator.GameplayEventBus.ReportPopupClosedClicked();
            LogAbstractMessagePopupClosed(actionTaken, analyticsPopupData);
            OnCloseOutOfSpinsPopup(actionTaken);
            _fadingObject.FadeOut(new Action(OnFadedOut), modifySortOrder: true);
            base.Close();
        }

        /// <summary>
        /// Stops the once-per-second countdown by its method name, so this string has to match the
        /// subclass method. If the player is logged in to Facebook with the funnel off, an invite
        /// opens unless spins were bought or everyone was invited, and the modal stays. In all
        /// other cases the modal is cleared unless spins were bought.
        /// </summary>
        private void OnCloseOutOfSpinsPopup(AnalyticsManager.ExtraData actionTaken)
        {
            if (CurrentPopupType != MessagePopup.PopupType.OutOfSpins)
            {
                return;
            }

            CancelInvoke("UpdateNextSpinTime");
            TutorialManager.Instance.OnSpinsPopupClosed();

            var loginResponse = LoginResponseContainer.LoginResponse;
            bool isOutOfSpinsFunnelEnabled = loginResponse.Variables.is_out_of_spins_funnel_enabled;
            if (JellyServiceLocator.PirateKingsFacebook.IsLoggedIn && !isOutOfSpinsFunnelEnabled)
            {
                if (actionTaken != AnalyticsManager.ExtraData.BuySpins && !JellySingletonHolder<InvitePopup>.Instance.DidInviteAll)
                {
                    JBMonoHelper.HelperGameObject.StartCoroutine(
                        JellySingletonHolder<InvitePopup>.Instance.Show(AnalyticsManager.ExtraData.OutOfSpinsPopup, true, PopupTrigger.OOSInvite));
                }

                return;
            }

            if (actionTaken != AnalyticsManager.ExtraData.BuySpins)
            {
                JellyServiceLocator.InputManager.ClearModal();
            }
        }

        /// <summary>
        /// Without analytics data, the close is logged with this popup's type and the action. With
        /// data, only the data object is logged, so the recorded action is whatever it holds.
        /// </summary>
        private void LogAbstractMessagePopupClosed(AnalyticsManager.ExtraData actionTaken, AnalyticsPopupData analyticsPopupData)
        {
            if (analyticsPopupData == null)
            {
                AnalyticsManager.LogPopupClosed(this.CurrentPopupType, actionTaken);
            }
            else
            {
                AnalyticsManager.LogPopupClosed(analyticsPopupData);
            }
        }

        /// <summary>
        /// The Facebook prompts run only when the out-of-spins funnel is off. Queued popups are
        /// shown in every case, after any prompt has been requested.
        /// </summary>
        private void OnFadedOut()
        {
            base.Close();

            if (OnPopupClosed != null)
            {
                OnPopupClosed();
            }

            var loginResponse = LoginResponseContainer.LoginResponse;
            bool isOutOfSpinsFunnelEnabled = loginResponse.Variables.is_out_of_spins_funnel_enabled;
            if (!isOutOfSpinsFunnelEnabled)
            {
                HandleOutOfSpinsPopupClosed();
            }

            JellySingletonHolder<GUIManager>.Instance.ShowQueuedPopups();
        }

        /// <summary>
        /// Without a Facebook login this asks to connect; logged in but without the friends
        /// permission, it asks for that permission; otherwise it does nothing.
        /// </summary>
        private void HandleOutOfSpinsPopupClosed()
        {
            if (CurrentPopupType != MessagePopup.PopupType.OutOfSpins)
            {
                return;
            }

            if (!JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
            {
                JellySingletonHolder<GUIManager>.Instance.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.Connect, PopupTrigger.OutOfSpins);
                return;
            }

            if (!JellyServiceLocator.PirateKingsFacebook.IsFriendsPermissionGranted)
            {
                JellySingletonHolder<GUIManager>.Instance.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.ProvideFriendsPermissions, PopupTrigger.OutOfSpins);
            }
        }

        private Coroutine BaseShowCaller(bool disableInput, float showTime)
        {
            return StartCoroutine(base.Show(disableInput, showTime));
        }

        public virtual void CloseClicked()
        {
            JellyServiceLocator.GameplayEventBus.ReportPopupClosedClicked();
            Close(AnalyticsManager.ExtraData.PopupClosed); // This for when the close button is clicked.
        }

        /// <summary>
        /// Out of cash logs BuyCash before closing; session expired and any other type close with
        /// Error, the default.
        /// </summary>
        public void ConfirmAction()
        {
            AnalyticsManager.ExtraData actionTaken = AnalyticsManager.ExtraData.Error;
            switch (CurrentPopupType)
            {
                case MessagePopup.PopupType.OutOfSpins:
                    JellySingletonHolder<GUIManager>.Instance.BuyOutOfSpinsItem();
                    return; // The system closes the current popup after the buy is made.
                case MessagePopup.PopupType.OutOfCash:
                    actionTaken = AnalyticsManager.ExtraData.BuyCash;
                    JellySingletonHolder<GUIManager>.Instance.BuyCash();
                    break;
                case MessagePopup.PopupType.SessionExpired:
                    JellySingletonHolder<GameManager>.Instance.Relogin();
                    break;
            }
            Close(actionTaken);
        }

    }

    public class OutOfSpinsMessagePopup : AbstractMessagePopup
    {
        // Common attribute.
        private const string PRICE_BUTTON_FORMAT = "{0} {1}";
        private const string AMOUNT_TEXT = "+{0}";

        [SerializeField]
        private GameObject _icon;

        [SerializeField]
        private GameObject _beams;

        [SerializeField]
        private GameObject _purchaseContainer;

        [SerializeField]
        private GameObject _limitedOffer;

        [SerializeField]
        private Text _spinWaitTime;

        [SerializeField]
        private Text _errorText;

        [SerializeField]
        private Text _amount;

        [SerializeField]
        private Text _buttonText;

        [SerializeField]
        private float _beamRotationSpeed = 5f;

        public AnalyticsPopupData _analyticsPopupData;

        /// <summary>
        /// Starts in the error layout, with only the error text visible until InternalShow
        /// succeeds.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _errorText.gameObject.SetActive(true);
            _beams.SetActive(false);
            _purchaseContainer.SetActive(false);
            _limitedOffer.SetActive(false);
            _spinWaitTime.gameObject.SetActive(false);
            _amount.gameObject.SetActive(false);
            _icon.SetActive(false);

             // This object carries the trigger set by the caller and the item id set in
             // InternalShow, and it is passed to the open and close logs.
             _analyticsPopupData = new AnalyticsPopupData(MessagePopup.PopupType.OutOfSpins, PopupTrigger.None, -1, string.Empty, AnalyticsManager.ExtraData.Empty);
        }

        /// <summary>
        /// If the shop is not initialized, this fails before the UI changes. Otherwise it switches
        /// to the offer layout and starts the countdown before checking the product, so a later
        /// failure relies on Close cancelling the repeat.
        /// </summary>
        protected override bool InternalShow(params object[] param)
        {
            var isShopManagerInitialized = JellySingletonHolder<ShopManager>.Instance.IsInit;
            if (!isShopManagerInitialized) 
            {
                return false;
            }

            _errorText.gameObject.SetActive(false);
            _beams.SetActive(true);
            _purchaseContainer.SetActive(true);
            _limitedOffer.SetActive(true);
            _spinWaitTime.gameObject.SetActive(true);
            _amount.gameObject.SetActive(true);
            _icon.SetActive(true);

            InvokeRepeating("UpdateNextSpinTime", 0f, 1f);

            string currentPackageItemID = GetShopProductsDicItemID();

            // True when the product dictionary is empty. Either that or a missing key fails the
            // show and records a custom exception naming the package id.
            var isShopProductsDicLoaded = JellySingletonHolder<ShopManager>.Instance.ShopProductsDic.Count == 0;
            var isOutOfSpinsDataInPackageNonExistent = !JellySingletonHolder<ShopManager>.Instance.ShopProductsDic.ContainsKey(currentPackageItemID);
            if (isShopProductsDicLoaded || isOutOfSpinsDataInPackageNonExistent)
            {
                string message = string.Format("LoginResponse specified non existent out-of-spins package {0}.", currentPackageItemID);
                Crashlytics.RecordCustomException("Package non existent", message, Environment.StackTrace);
                return false;
            }

            // The open is logged here, once the item id is known, which is why the front
            // controller skips its own open log for this type.
            _analyticsPopupData.InAppItemId = currentPackageItemID;
            AnalyticsManager.LogPopupOpened(this._analyticsPopupData);

            ShopProduct purchasePackage = JellySingletonHolder<ShopManager>.Instance.ShopProductsDic[currentPackageItemID];
            // The button reads price then currency code: a formatted price of 4.99 with code USD
            // gives "4.99 USD".
            _buttonText.text = string.Format(PRICE_BUTTON_FORMAT, JellySingletonHolder<ShopManager>.Instance.GetFormattedPrice(purchasePackage.ID), JellySingletonHolder<ShopManager>.Instance.GetCurrencyCode(purchasePackage.ID));
            PremiumItem purchaseItem;
            // When the item is not in PremiumItems, the amount label keeps whatever text it
            // already had.
            if (JellySingletonHolder<ShopManager>.Instance.PremiumItems.TryGetValue(currentPackageItemID, out purchaseItem))
            {
                _amount.text = string.Format(AMOUNT_TEXT, purchaseItem.Amount.ToString("N0"));
            }

            return true;
        }
		
		/// <summary>
		/// When the funnel is enabled and its data exists, this takes the entry at the signal's
		/// FunnelIndex, which must be in range. Otherwise it takes the first item of the
		/// out-of-spins package, which must not be empty.
		/// </summary>
		private string GetShopProductsDicItemID()
        {
            string shopProductsDicItemID;
            OutOfSpinsFunnelComponentDataResponse[] outOfSpinsData = LoginResponseContainer.LoginResponse.OutOfSpinsFunnelData;
            bool isOutOfSpinsFunnelEnabled = LoginResponseContainer.LoginResponse.Variables.is_out_of_spins_funnel_enabled;
            if (isOutOfSpinsFunnelEnabled && outOfSpinsData != null)
            {
                var outOfSpinsTriggerFunnelSignal = JellyServiceLocator.GetSignal<OutOfSpinsTriggerFunnelSignal>();
                shopProductsDicItemID = outOfSpinsData[outOfSpinsTriggerFunnelSignal.FunnelIndex].PremiumItemID;
            }
            else
            {
                var package = LoginResponseContainer.LoginResponse.OutOfSpinsPremiumPackage;
                var premiumItem = package.Items[0];
                shopProductsDicItemID = premiumItem.ID;
            }

            return shopProductsDicItemID;
        }

        /// <summary>
        /// InternalShow's repeat calls this every second. It closes once fewer than three seconds
        /// remain by the minute and second fields, for example at 0:02, and the label is still
        /// updated afterwards. A close during Show's setup is ignored and tried again on the next
        /// tick.
        /// </summary>
        private void UpdateNextSpinTime()
        {
            TimeSpan time = JellySingletonHolder<GameManager>.Instance.NextSpinTime;
            if (time.Minutes == 0 && time.Seconds < 3)
            {
                Close(AnalyticsManager.ExtraData.PopupCanceled);
            }

            // Uses the minute and second components, so 1:05 passes 1 and 5 to the format.
            _spinWaitTime.text = string.Format(PirateKingStrings.SimpleTextPopup.OrWaitMinutesFormat, time.Minutes, time.Seconds);
        }

        protected void Update()
        {
            if (_beams.activeSelf)
            {
                _beams.transform.Rotate(0, 0, _beamRotationSpeed * Time.deltaTime);
            }
        }

        /// <summary>
        /// PopupClosed is stored on the data before it is passed, because the data form of the
        /// close log records the action the data holds.
        /// </summary>
        public override void CloseClicked()
        {
            JellyServiceLocator.GameplayEventBus.ReportPopupClosedClicked();
            _analyticsPopupData.ActionTaken = AnalyticsManager.ExtraData.PopupClosed;
            Close(AnalyticsManager.ExtraData.PopupClosed, _analyticsPopupData); // This for when the close button is clicked.
        }
    }

    public class OutOfCashMessagePopup : AbstractMessagePopup
    {
        // Common constant texts.
        private const string PRICE_BUTTON_FORMAT = "{0} {1}";
        private const string AMOUNT_TEXT = "+{0}";

        [SerializeField]
        private GameObject _icon;

        [SerializeField]
        private GameObject _beams;

        [SerializeField]
        private Text _errorText;

        [SerializeField]
        private TextMeshProUGUI _amount;

        [SerializeField]
        private Text _buttonText;

        [SerializeField]
        private float _beamRotationSpeed = 5f;

        public AnalyticsPopupData _analyticsPopupData;

        protected override void Awake()
        {
            base.Awake();

            _errorText.gameObject.SetActive(true);
            _beams.SetActive(false);
            _amount.gameObject.SetActive(false);
            _icon.SetActive(false);

            _analyticsPopupData = new AnalyticsPopupData(MessagePopup.PopupType.OutOfCash, PopupTrigger.None, -1, string.Empty, AnalyticsManager.ExtraData.Empty);
        }
        /// <summary>
        /// If the shop is not initialized, this sets the store error text and fails, so Show closes
        /// with Error. Otherwise it fills in price, currency and amount; 10000 shows as +10,000
        /// under comma grouping.
        /// </summary>
        protected override bool InternalShow(params object[] param)
        {
            if (!JellySingletonHolder<ShopManager>.Instance.IsInit)
            {
                _errorText.text = PirateKingStrings.SimpleTextPopup.ConnectToStoreError;
                return false;
            }
            _beams.SetActive(true);
            _errorText.gameObject.SetActive(false);
            _icon.SetActive(true);
            _amount.gameObject.SetActive(true);

            string productId = JellySingletonHolder<ShopManager>.Instance.OutOfCashProduct.ID;
            string formattedPrice = JellySingletonHolder<ShopManager>.Instance.GetFormattedPrice(productId);
            string currencyCode = JellySingletonHolder<ShopManager>.Instance.GetCurrencyCode(productId);
            _buttonText.text = string.Format(PRICE_BUTTON_FORMAT, formattedPrice, currencyCode);

            string cashAmount = JellySingletonHolder<ShopManager>.Instance.OutOfCashAmount.ToString("N0");
            _amount.text = string.Format(AMOUNT_TEXT, cashAmount);

            return true;
        }

        protected void Update()
        {
            if (_beams.activeSelf)
            {
                _beams.transform.Rotate(0, 0, _beamRotationSpeed * Time.deltaTime);
            }
        }

        /// <summary>
        /// The data is passed without setting its action, so the close log carries whatever action
        /// it already held.
        /// </summary>
        public override void CloseClicked()
        {
            JellyServiceLocator.GameplayEventBus.ReportPopupClosedClicked();
            Close(AnalyticsManager.ExtraData.PopupClosed, _analyticsPopupData);
        }
    }

    /// <summary>
    /// There is no content to fill, so InternalShow always succeeds and the popup shows what its
    /// children already display.
    /// </summary>
    public class SessionExpiredMessagePopup : AbstractMessagePopup
    {
        protected override bool InternalShow(params object[] param)
        {
            return true;
        }
    }
}
