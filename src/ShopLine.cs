/*
 * Sets a shop row's icon by turning an island item type into a lowercase word and putting it into
 * the name pattern, so Ships gives islandshop_icon_ship.
 */
using System;
using UnityEngine;

public class ShopLine : MonoBehaviour
{
	public tk2dSprite Icon;
	public string UnformattedIconSpriteName = "islandshop_icon_{0}";

	public void SetIcon(IslandItemType type)
	{
		string typeName;

		switch (type)
		{
			case IslandItemType.Nature:
				typeName = "nature";
				break;
			case IslandItemType.Artifacts:
				typeName = "artifact";
				break;
			case IslandItemType.Ships:
				typeName = "ship";
				break;
			case IslandItemType.Building:
				typeName = "building";
				break;
			case IslandItemType.Animals:
				typeName = "animal";
				break;
			
			default:
				// Any other type throws before the icon is changed.
				throw new ArgumentOutOfRangeException("type");
		}

		Icon.SetSprite(String.Format(UnformattedIconSpriteName,typeName));
	}
}
