/*
 * A single bundle slot that sets its icon sprite and amount text when BundleItemsLayout fills it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PirateKings.Assets.Scripts.Framework.Views.PremiumStore {
    public class BundleItemsLayoutItem : MonoBehaviour {
        [SerializeField] private Image _image;
        [SerializeField] private TextMeshProUGUI _amountText;

        public void SetData(Sprite sprite, string amountText) {
            _image.sprite = sprite;
            _amountText.text = amountText;
        }
    }
}
