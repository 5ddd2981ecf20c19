/*
 * Builds item views for the whole data list on each Init and reuses views made by earlier calls.
 * Without a row prefab, VirtualListItemRowView's static FillItemViews places item views straight
 * under the content. With a row prefab, the data is split into rows of ItemsPerRow; rows are
 * created only when more are needed, and rows left over from a longer earlier list are hidden,
 * never destroyed. The content transform defaults to this object's own transform.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.VirtualItemList
{
    /// <summary>
    /// A list that makes its item views from the data it is given: rows of ItemsPerRow items made
    /// from the row prefab, or, without one, item views straight under the content.
    /// </summary>
    public abstract class VirtualItemList<T> : MonoBehaviour
    {
        [SerializeField] private VirtualListItemRowView<T> _rowPrefab;
        [SerializeField] private VirtualListItemView<T> _itemPrefab;
        [SerializeField] private int _itemsPerRow = 1;
        [SerializeField] private Transform _content;

        private readonly List<VirtualListItemRowView<T>> _rows = new List<VirtualListItemRowView<T>>();
        private readonly List<VirtualListItemView<T>> _items = new List<VirtualListItemView<T>>();

        public void Init(IList<T> data)
        {
            var parent = _content != null ? _content : transform;
            // Only a warning; Init still goes on and passes the null prefab along.
            if (_itemPrefab == null && _rowPrefab == null)
            {
                UnityEngine.Debug.LogWarning(name + ": no item prefab, so no item views for " + data.Count + " items");
            }

            if (_rowPrefab == null)
            {
                VirtualListItemRowView<T>.FillItemViews(_items, parent, data, 0, data.Count, _itemPrefab);
            }
            else
            {
                // Clamped to at least 1, so a zero or negative inspector value can't divide by
                // zero.
                var perRow = Mathf.Max(1, _itemsPerRow);
                // Rounds up, e.g. 7 items at 3 per row gives (7 + 2) / 3 = 3 rows, the last
                // holding one item.
                var rowCount = (data.Count + perRow - 1) / perRow;
                while (_rows.Count < rowCount)
                {
                    _rows.Add(Instantiate(_rowPrefab, parent));
                }

                for (var i = 0; i < _rows.Count; i++)
                {
                    // Rows beyond the needed count are hidden but kept for a later, longer list.
                    _rows[i].gameObject.SetActive(i < rowCount);
                    if (i < rowCount)
                    {
                        // Each row gets start index i * perRow and the full perRow count, so for 7
                        // items at 3 per row the last row starts at 6 with one item left.
                        _rows[i].SetItems(data, i * perRow, perRow, _itemPrefab);
                    }
                }
            }

            UnityEngine.Debug.Log(name + " lists " + data.Count + " items");
        }
    }
}
