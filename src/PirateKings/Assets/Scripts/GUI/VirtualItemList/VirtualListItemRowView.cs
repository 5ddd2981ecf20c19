using System.Collections.Generic;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.VirtualItemList
{
    /// <summary>
    /// A row of a virtual list: its item views (children, plus copies of the list's item prefab
    /// when it has too few) show a run of the list's data; the unused ones are hidden.
    /// </summary>
    public abstract class VirtualListItemRowView<T> : MonoBehaviour
    {
        private readonly List<VirtualListItemView<T>> _itemViews = new List<VirtualListItemView<T>>();

        public void SetItems(IList<T> items, int start, int count, VirtualListItemView<T> itemPrefab)
        {
            if (_itemViews.Count == 0)
            {
                _itemViews.AddRange(GetComponentsInChildren<VirtualListItemView<T>>(true));
            }

            FillItemViews(_itemViews, transform, items, start, count, itemPrefab);
        }

        /// <summary>Refreshes views[i] with items[start + i] for i below count, making views as needed.</summary>
        public static void FillItemViews(List<VirtualListItemView<T>> views, Transform parent, IList<T> items, int start, int count, VirtualListItemView<T> itemPrefab)
        {
            while (views.Count < count && itemPrefab != null)
            {
                views.Add(Instantiate(itemPrefab, parent));
            }

            for (var i = 0; i < views.Count; i++)
            {
                var isUsed = i < count && start + i < items.Count;
                views[i].gameObject.SetActive(isUsed);
                if (isUsed)
                {
                    views[i].Refresh(items[start + i]);
                }
            }
        }
    }
}
