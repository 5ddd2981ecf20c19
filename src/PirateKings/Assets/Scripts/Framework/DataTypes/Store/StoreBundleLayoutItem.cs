/*
 * One store bundle slot that shows a single resource icon and a "+amount" label. ConfigureItem
 * turns every icon off, enables the one matching the item's resource type, and writes the
 * formatted amount.
 */
using PirateKings.Framework.DataTypes.Store;
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Store
{
    public class StoreBundleLayoutItem : MonoBehaviour
    {
        [SerializeField] private GameObject _spinsBottleObject;
        [SerializeField] private GameObject _shieldGameObject;
        [SerializeField] private GameObject _dailyCoinGameObject;
        [SerializeField] private GameObject _cashSackGameObject;
        [SerializeField] private TextMeshProUGUI _purchasedAmountText;

        public void TurnAllItemsOff()
        {
            _spinsBottleObject.SetActive(false);
            _shieldGameObject.SetActive(false);
            _dailyCoinGameObject.SetActive(false);
            _cashSackGameObject.SetActive(false);
        }

        public void ConfigureItem(BundleItem parameter)
        {
            TurnAllItemsOff();

            // An unlisted resource type leaves all icons off, but the amount text is still
            // written.
            switch (parameter.Valuable)
            {
                case PlayerResourceType.Cash:
                    _cashSackGameObject.SetActive(true);
                    break;
                case PlayerResourceType.Spins:
                    _spinsBottleObject.SetActive(true);
                    break;
                case PlayerResourceType.Shield:
                    _shieldGameObject.SetActive(true);
                    break;
                case PlayerResourceType.SlotMachineCoin:
                    _dailyCoinGameObject.SetActive(true);
                    break;
            }

            // Example: cash of 2000 shows "+2K", and 1500 spins show "+1,500" under a
            // comma-grouping culture.
            _purchasedAmountText.text = $"+{parameter.GetFormatedAmount()}";
        }
    }
}
