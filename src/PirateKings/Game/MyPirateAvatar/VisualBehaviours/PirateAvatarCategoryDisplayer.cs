/*
 * Shows one category of pirate avatars as icons parented under this RectTransform.
 * LoadAndDisplayAvatars reads the category from the inventory service and sorts it with this
 * class's own Compare. It then builds an icon for each avatar present in the player inventory, and
 * AddAvatar appends single icons later. All icons are kept in a dictionary keyed by avatar id,
 * which the lookup, selection and reload methods read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MideRel;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.VisualBehaviours
{
  [RequireComponent(typeof(RectTransform))]
  public class PirateAvatarCategoryDisplayer : MonoBehaviour, IComparer<PirateAvatar>

  {
    [SerializeField]
    private PirateAvatarCategoryType _pirateAvatarCategory;

    [SerializeField]
    private UnityEngine.Object _pirateAvatarIconPrefab;

    [SerializeField]
    private GameObject _categoryDisplayerRootGameObject;

    [SerializeField]
    private bool _hideIfEmpty;

    private RectTransform _selfRectTransform;
    /// <summary>
    /// Keyed by avatar id. Dictionary.Add throws on a repeated id, so an avatar gets at most one
    /// icon per displayer.
    /// </summary>
    private IDictionary<string, PirateAvatarSelectableIcon> _pirateAvatarIcons = new Dictionary<string, PirateAvatarSelectableIcon>();

    public PirateAvatarCategoryType DisplayerCategory
    {
      get { return _pirateAvatarCategory; }
    }

    private IPirateAvatarsInventory Inventory
    {
      get { return JellyServiceLocator.PirateAvatarsInventory; }
    }

    private void Awake()
    {
      _selfRectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Sorts in ascending PositionWithinCategory order for Array.Sort in
    /// ConvertToOrderedAvatarsArray, so position 3 comes before 7.
    /// </summary>
    public int Compare(PirateAvatar a, PirateAvatar b)
    {
      return a.PositionWithinCategory.CompareTo(b.PositionWithinCategory);
    }

    public void LoadAndDisplayAvatars()
    {
      IDictionary<string, PirateAvatar> allAvatarsFromSelectedCategory = Inventory[_pirateAvatarCategory];

      // The root is hidden only when the category has no avatars at all. A category whose avatars
      // are all absent from the player inventory stays visible with no icons.
      if (allAvatarsFromSelectedCategory.Count == 0 && _hideIfEmpty)
      {
        _categoryDisplayerRootGameObject.SetActive(false);
        return;
      }

      var orderedAvatarsList = ConvertToOrderedAvatarsArray(allAvatarsFromSelectedCategory.Values);
      
      foreach (var avatar in orderedAvatarsList)
      {
        if (!avatar.IsPresentInPlayerInventory)
          continue;
        
        var iconForThisAvatar = CreateIconForAvatar(avatar);

        _pirateAvatarIcons.Add(avatar.Id, iconForThisAvatar);
      }
    }

    public void LoadIncorrectlyLoadedIcons()
    {
      foreach (var iconGameObject in _pirateAvatarIcons.Values)
      {
        if (iconGameObject.WasIncorrectlyLoaded)
          iconGameObject.TryLoadVisualData();
      }
    }
    
    public void AddAvatar(PirateAvatar avatar)
    {
      // An empty displayer may have been hidden by LoadAndDisplayAvatars, so the first icon added
      // turns the root back on.
      if (_pirateAvatarIcons.Count <= 0)
        _categoryDisplayerRootGameObject.SetActive(true);

      var iconForThisAvatar = CreateIconForAvatar(avatar);
      _pirateAvatarIcons.Add(avatar.Id, iconForThisAvatar);
    }
    
    private PirateAvatar[] ConvertToOrderedAvatarsArray(ICollection<PirateAvatar> avatars)
    {
      var avatarsArray = avatars.ToArray();
      
      Array.Sort(avatarsArray, this);

      return avatarsArray;
    }

    private PirateAvatarSelectableIcon CreateIconForAvatar(PirateAvatar avatar)
    {
      // The cast requires the prefab to be a GameObject. Passing false to SetParent keeps the
      // icon's local values, so it lays out inside this RectTransform rather than keeping its
      // world position.
      var iconGameObject = (GameObject) Instantiate(_pirateAvatarIconPrefab, Vector3.zero, Quaternion.identity);
      iconGameObject.GetComponent<RectTransform>().SetParent(_selfRectTransform, false);

      PirateAvatarSelectableIcon iconForThisAvatar = iconGameObject.GetComponent<PirateAvatarSelectableIcon>();
      
      iconForThisAvatar.Initialize(avatar);
      
      return iconForThisAvatar;
    }
    
    public void ClearAndDestroyAvatars()
    {
    }

    public bool HasAvatar(string avatarId)
    {
      return _pirateAvatarIcons.ContainsKey(avatarId);
    }
    
    public PirateAvatarSelectableIcon GetAvatarIconById(string avatarId)
    {
      // Throws KeyNotFoundException for an unknown id, which is why callers check HasAvatar first.
      return _pirateAvatarIcons[avatarId];
    }
    
    public PirateAvatarSelectableIcon GetSelectedIcon()
    {
      // Returns the first selected icon met while enumerating, or null when none is selected.
      foreach (var pirateAvatarIcon in _pirateAvatarIcons.Values)
      {
        if (pirateAvatarIcon.IsSelected)
          return pirateAvatarIcon;
      }

      return null;
    }
  }
}
