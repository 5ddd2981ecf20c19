/*
 * Drives a server-configured promo popup. Callers load the content art and pick one action mode:
 * no button, an image button, or a price button with an optional discount badge and old price.
 * They can then place the elements and call Show to activate the popup and report it.
 * Action-button presses are raised as ButtonClick, and close presses go to ReportCloseClicked, but
 * only when those buttons are assigned in the scene. Every setter goes through null-tolerant
 * helpers, so a prefab lacking any element still works and that element is skipped.
 */
using System;
using MideRel.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
    /// <summary>
    /// Promo popup from server art: a content image, then either an image button, a price button
    /// with an optional discount badge, or no button; plus a close button.
    /// </summary>
    public class PromoPopupView : BasePopupView
    {
        [SerializeField] private Image _contentImage = null;
        [SerializeField] private UnityEngine.UI.Button _actionButton = null;
        [SerializeField] private Image _actionButtonImage = null;
        [SerializeField] private UnityEngine.UI.Button _closeButton = null;
        [SerializeField] private GameObject _dynamicButton = null;
        [SerializeField] private Image _dynamicButtonImage = null;
        [SerializeField] private TextMeshProUGUI _priceText = null;
        [SerializeField] private TextMeshProUGUI _currencyText = null;
        [SerializeField] private GameObject _discountBadge = null;
        [SerializeField] private Image _discountImage = null;
        [SerializeField] private TextMeshProUGUI _discountText = null;
        [SerializeField] private TextMeshProUGUI _oldPriceText = null;

        /// <summary>
        /// Raised with no arguments on every action-button press, whatever mode the popup is in;
        /// listeners decide what the press means.
        /// </summary>
        public event Action ButtonClick;

        protected override void Awake()
        {
            // Base setup runs first. Listeners are then attached once per instance, and a button
            // left unassigned in the Inspector gets none.
            base.Awake();
            if (_actionButton != null) { _actionButton.onClick.AddListener(OnActionButtonClicked); }
            if (_closeButton != null) { _closeButton.onClick.AddListener(OnCloseButtonClicked); }
        }

        public void OnActionButtonClicked()
        {
            Debugger.Log("Promo popup: action button pressed");
            ButtonClick.SafeInvoke();
        }

        public void OnCloseButtonClicked()
        {
            Debugger.Log("Promo popup: closed");
            ReportCloseClicked();
        }

        /// <summary>
        /// Toggles interactable on _actionButton and _closeButton only; _dynamicButton is a plain
        /// GameObject and is not touched.
        /// </summary>
        public void DisableViewElements()
        {
            SetInteractable(false);
        }

        public void EnableViewElements()
        {
            SetInteractable(true);
        }

        public void SetContentImage(Texture2D texture)
        {
            SetImage(_contentImage, texture);
        }

        public void SwitchNoButtonMode()
        {
            SetActive(_actionButton, false);
            SetActive(_dynamicButton, false);
            Debugger.Log("Promo popup: no action button");
        }

        public void DisplayCustomImageButton(Texture2D texture)
        {
            // The image mode and the price mode are exclusive here: the price button is hidden
            // first so only the image on _actionButton shows. A null texture leaves the previous
            // sprite in place.
            SetActive(_dynamicButton, false);
            SetActive(_actionButton, true);
            SetImage(_actionButtonImage, texture);
        }

        public void DisplayDynamicButton(Color? color, string formattedPrice, string currencyCode)
        {
            // Both objects are turned on, so the price display appears while _actionButton stays
            // active and presses still reach ButtonClick. A null color keeps the current tint.
            // Price and currency text are written as given, null included.
            SetActive(_actionButton, true);
            SetActive(_dynamicButton, true);
            if (_dynamicButtonImage != null && color.HasValue) { _dynamicButtonImage.color = color.Value; }
            SetText(_priceText, formattedPrice);
            SetText(_currencyText, currencyCode);
            Debugger.Log(string.Format("Promo popup: buy for {0} {1}", formattedPrice, currencyCode));
        }

        public void DisplayDiscountImage(Color? color, string discountAmount)
        {
            // The badge is only ever turned on; no method in this class hides it again, so a popup
            // reused for an offer without a discount still shows it.
            SetActive(_discountBadge, true);
            if (_discountImage != null && color.HasValue) { _discountImage.color = color.Value; }
            SetText(_discountText, discountAmount);
            Debugger.Log("Promo popup: discount " + discountAmount);
        }

        public void SetOldPrice(string oldPrice)
        {
            // Only the text is set; whether the old price label is visible depends on the prefab.
            SetText(_oldPriceText, oldPrice);
            Debugger.Log("Promo popup: was " + oldPrice);
        }

        public void PositionPopupElements(Vector2 closeButtonPosition, Vector2 buttonPosition, Vector2 contentImagePosition)
        {
            // Positions are local to each element's parent and z is forced to 0. The price button
            // is not moved on its own.
            SetPosition(_closeButton, closeButtonPosition);
            SetPosition(_actionButton, buttonPosition);
            SetPosition(_contentImage, contentImagePosition);
        }

        public void Show()
        {
            // The object is activated before ReportPopupShown, so listeners find the popup already
            // active.
            gameObject.SetActive(true);
            Debugger.Log("Promo popup shown");
            ReportPopupShown();
        }

        private void SetInteractable(bool interactable)
        {
            if (_actionButton != null) { _actionButton.interactable = interactable; }
            if (_closeButton != null) { _closeButton.interactable = interactable; }
        }

        private static void SetImage(Image image, Texture2D texture)
        {
            // The image keeps its sprite unless both the image and the texture are present. Each
            // call makes a new sprite covering the whole texture, pivoted at its centre: a 512x256
            // texture gives Rect(0, 0, 512, 256) and pivot (0.5, 0.5).
            if (image != null && texture != null)
            {
                image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }

        private static void SetText(TextMeshProUGUI text, string value)
        {
            if (text != null) { text.text = value; }
        }

        /// <summary>
        /// Takes the buttons and images, which are Components; the GameObject overload below takes
        /// _dynamicButton and _discountBadge.
        /// </summary>
        private static void SetActive(Component component, bool active)
        {
            if (component != null) { component.gameObject.SetActive(active); }
        }

        private static void SetActive(GameObject gameObject, bool active)
        {
            if (gameObject != null) { gameObject.SetActive(active); }
        }

        private static void SetPosition(Component component, Vector2 position)
        {
            if (component != null) { component.transform.localPosition = new Vector3(position.x, position.y, 0f); }
        }
    }
}
