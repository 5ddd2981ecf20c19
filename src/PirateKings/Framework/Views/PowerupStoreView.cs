using System.Collections.Generic;
using System.Linq;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.Views.Powerups;
using UnityEngine;

namespace PirateKings.Framework.Views
{
    /// <summary>
    /// Power-up store popup: one item per timed power-up, in the server's store order. The items
    /// are built on the first open and kept for later opens.
    /// </summary>
    public class PowerupStoreView : BasePopupView
    {
        [SerializeField] private PowerupStoreItemView _itemPrefab = null;
        [SerializeField] private Transform _itemsContainer = null;

        private readonly List<PowerupStoreItemView> _items = new List<PowerupStoreItemView>();

        public void SetPowerups(List<PowerupBase> powerups)
        {
            Debugger.Log("Power-up store opened");
            if (_items.Count > 0 || powerups == null) { return; }

            foreach (var powerup in powerups.OfType<TimedPowerup>().OrderBy(p => p.IndexAtStore))
            {
                Debugger.Log(string.Format("Power-up store item: {0} - {1} ({2})", powerup.Name, powerup.Description,
                    ShopManager.Instance.GetFormattedPrice(powerup.PremiumItemID)));
                if (_itemPrefab == null) { continue; }

                // Instantiated outside the context and parented after its type is set, so the item's
                // mediator registers (at Start) with the type already known.
                var item = Instantiate(_itemPrefab);
                item.PowerupType = powerup.Type;
                item.transform.SetParent(_itemsContainer != null ? _itemsContainer : transform, false);
                _items.Add(item);
            }
            ReportPopupShown();
        }

        public void OnCloseButtonClicked()
        {
            ReportCloseClicked();
        }
    }
}
