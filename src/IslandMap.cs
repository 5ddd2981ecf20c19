using System.Collections.Generic;
using MideRel;
using UnityEngine;

/// <summary>
/// The map of the player's completed islands: it unfolds with one item per completed island, and
/// choosing one opens its pirate shop to hire worker pirates.
/// </summary>
public class IslandMap : MonoBehaviour
{
    public PirateShop PirateShop;
    public IslandMapScrollableItem ItemPrefab;
    public Transform ItemsContainer;
    public float FoldingTime = 0.5f;
    public float ItemSpacing = 120f;

    private readonly List<IslandMapScrollableItem> _items = new List<IslandMapScrollableItem>();

    public bool IsOpen { get; private set; }

    /// <summary>
    /// Unfolds the map with every island before the current one.
    /// </summary>
    public void Open(int currentIslandLevel)
    {
        gameObject.SetActive(true);
        IsOpen = true;
        var collector = IslandCashCollector.Instance;
        for (var level = 1; level < currentIslandLevel; level++)
        {
            var item = GetItem(level - 1);
            var pirates = collector.GetPirateAmount(level);
            item.Set(level, JellyServiceLocator.ResourceManager.GetIslandName(level), collector.GetIslandDailyGoldRate(level, pirates));
            item.gameObject.SetActive(true);
            Debug.Log(string.Format("My islands: {0}, {1} of 5 pirates, ${2:N0} a day", item.IslandName, pirates, item.DailyGoldRate));
        }
        for (var i = Mathf.Max(0, currentIslandLevel - 1); i < _items.Count; i++)
        {
            _items[i].gameObject.SetActive(false);
        }
    }

    private IslandMapScrollableItem GetItem(int index)
    {
        while (_items.Count <= index)
        {
            var parent = ItemsContainer != null ? ItemsContainer : transform;
            IslandMapScrollableItem item;
            if (ItemPrefab != null)
            {
                item = Instantiate(ItemPrefab);
            }
            else
            {
                item = new GameObject("Island").AddComponent<IslandMapScrollableItem>();
            }
            item.transform.parent = parent;
            item.transform.localPosition = Vector3.right * ItemSpacing * _items.Count;
            item.Map = this;
            _items.Add(item);
        }
        return _items[index];
    }

    /// <summary>
    /// Opens the pirate shop of the island; nothing while the feature is locked.
    /// </summary>
    public void SelectIsland(int islandLevel)
    {
        if (!IsOpen || PirateShop == null || IslandCashCollector.Instance.IsLocked)
        {
            return;
        }
        Debug.Log(string.Format("Pirate shop of island {0}", islandLevel));
        StartCoroutine(PirateShop.Show(islandLevel));
    }

    /// <summary>
    /// Folds the map; it is gone after FoldingTime.
    /// </summary>
    public void Close()
    {
        if (!IsOpen)
        {
            return;
        }
        IsOpen = false;
        Invoke("Deactivate", FoldingTime);
    }

    private void Deactivate()
    {
        if (!IsOpen)
        {
            gameObject.SetActive(false);
        }
    }
}
