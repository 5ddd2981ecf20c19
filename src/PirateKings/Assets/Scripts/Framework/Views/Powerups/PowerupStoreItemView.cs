/*
 * Shows one timed powerup in the store. SetView fills the name, description, icon and formatted
 * duration. SetItemPrice fills the price and sale badge. StartPowerup and StopPowerup swap between
 * a running look (countdown stopwatch, clock, active background) and a purchasable look (buy
 * button, duration, disabled background). The sale flag from the last SetItemPrice call is kept,
 * so StopPowerup can restore the sale badge that StartPowerup hid. Button clicks are forwarded
 * through BuyButtonClicked.
 */
using System;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Framework.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;

namespace PirateKings.Assets.Scripts.Framework.Views.Powerups {
    public class PowerupStoreItemView : global::strange.extensions.mediation.impl.View {
        [SerializeField] private TextMeshProUGUI _name;
        [SerializeField] private TextMeshProUGUI _description;
        [SerializeField] private TextMeshProUGUI _price;
        [SerializeField] private TextMeshProUGUI _durationText;
        [SerializeField] private GameObject _duration;
        [SerializeField] private GameObject _timer;
        [SerializeField] private GameObject _buyButton;
        [SerializeField] private StopWatch _stopWatch;
        [SerializeField] private Image _background;
        [SerializeField] private Sprite _activeBgImage;
        [SerializeField] private Sprite _disabledBgImage;
        [SerializeField] private PowerupDurationClock _clock;
        [SerializeField] private GameObject _sale;
        [SerializeField] private TextMeshProUGUI _discountText;
        [SerializeField] private TextMeshProUGUI _oldPrice;
        [SerializeField] private GameObject _oldPriceContainer;
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _currency;
        [SerializeField] private TextMeshProUGUI _oldPriceCurrency;

        /// <summary>
        /// Stored for whoever owns this item. Nothing in this class reads it.
        /// </summary>
        public PowerupType PowerupType { get; set; }

        public GameObject Icon {
            get { return _icon.gameObject; }
        }

        public event Action BuyButtonClicked;

        /// <summary>
        /// False until SetItemPrice receives a discounted item. It is read by StopPowerup.
        /// </summary>
        private bool _isSale;

        public void SetView(TimedPowerup powerupData, Sprite icon) {
            _name.text = powerupData.Name;
            _description.text = powerupData.Description;
            _icon.sprite = icon;
            
            // The duration is formatted from seconds by TimersTimeDefaultFormatHelper.
            _durationText.text = TimersTimeDefaultFormatHelper.GetFormatedTime(powerupData.DurationInSeconds);
        }

        public void BuyButtonClickedHandler() {
            BuyButtonClicked.SafeInvoke();
        }

        public void StopPowerup() {
            _timer.SetActive(false);
            _buyButton.SetActive(true);
            // The sale badge comes back only if the last price set was discounted.
            _sale.SetActive(_isSale);
            _stopWatch.Stop();
            _clock.Stop();
            _duration.gameObject.SetActive(true);
            _background.sprite = _disabledBgImage;
        }

        /// <summary>
        /// Both timers receive remainingSeconds, and only the clock also receives totalDuration.
        /// For 300 seconds left of 3600, the clock is given both numbers to show its progress.
        /// </summary>
        public void StartPowerup(int remainingSeconds, int totalDuration) {
            _stopWatch.StartTimer(remainingSeconds);
            _clock.StartTimer(remainingSeconds, totalDuration);
            _timer.SetActive(true);
            _buyButton.SetActive(false);
            _sale.SetActive(false);
            _duration.gameObject.SetActive(false);
            _background.sprite = _activeBgImage;
        }

        public void SetItemPrice(string price, string currency, PremiumItem item) {
            // Any null argument returns early and leaves every text and _isSale unchanged.
            if (price == null || currency == null || item == null) {
                return;
            }

            _price.text = price;
            _currency.text = currency;
            // Any discount above zero counts as a sale. The discount and old-price containers
            // follow this flag.
            _isSale = item.ItemDiscountAmount > 0;
            _sale.SetActive(_isSale);
            _oldPriceContainer.SetActive(_isSale);

            if (_isSale) {
                // N0 drops decimals and adds group separators: a discount of 25 shows "25%", and
                // an old price of 1999 shows "1,999" under an English culture.
                _discountText.text = string.Format("{0}%", item.ItemDiscountAmount.ToString("N0"));
                _oldPrice.text = item.OldItemPrice.ToString("N0");
                _oldPriceCurrency.text = currency;
            }
        }

    }
}
