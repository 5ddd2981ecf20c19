/*
 * A shop entry that shows an island item's sprite, price and state, and sends a tap to the
 * player's island as a build request. SetItem resets every visual to defaults and then applies the
 * state. It then scales and repositions the sprite to fit a fixed box. Affordable Current or
 * Damaged entries get a highlighted style with a Buy or Fix label, and that label is refreshed
 * when the language changes. Pressing shrinks the sprite through a value tween, and releasing
 * restores it and starts the build.
 */
using System;
using I2.Loc;
using MideRel;
using UnityEngine;
using PirateKings.Utils;

[RequireComponent(typeof(ValueToTween))]
[RequireComponent(typeof(BoxCollider))]
public class ShopItem : MonoBehaviour, ITouchable
{
	#region fields & properties

	public enum ShopItemState
	{
		Owned,
		Current,
		Locked,
		Damaged
	}

	public GameObject Background;
	public tk2dSprite Item;
	public tk2dSprite Marker;
	public tk2dSprite FixMarker;
	public exSpriteFont Price;
	public exSpriteFont SpecialText;

	//Default
	public Color DefaultTextColor;
	public Color DefaultStrokeColor;
	public float DefaultStrokeWidth;
	//Special
	public Color SpecialTextColor;
	public Color SpecialStrokeColor;
	public float SpecialStrokeWidth;
	public Color DisabledColor;

	private Vector3 _maxItemSize = Vector3.zero;
	private Vector3 _defaultItemPos;
	private Vector3 _itemPos;
	private bool _isDamaged;

	public IslandItemType IslandItemType { get; private set; }

	private bool _isPressed;
	private ValueToTween _valueToTween;
	private Vector3 _originalScale;
	/// <summary>
	/// The setter ignores a repeated value, so each press or release starts at most one tween. The
	/// tween value multiplies the scale saved in OnTouch.
	/// </summary>
	private bool IsPressed
	{
		get { return _isPressed; }
		set
		{
			if (_isPressed == value) return;
			_isPressed = value;
			if (_isPressed)
				_valueToTween.Play(1.0f, 0.9f, 0.1f, Easing.EaseType.ElasticEaseOut);
			else
				_valueToTween.Play(0.9f, 1.0f, 0.1f, Easing.EaseType.ElasticEaseOut);
		}
	}

	#endregion

	private ShopItemState _currentState;
	private int _currentPrice;

	#region private methods

	private void Awake()
	{
		_valueToTween = GetComponent<ValueToTween>();
		_valueToTween.OnValueChanged = OnValueChanged;

		if (this._maxItemSize == Vector3.zero)
		{
			_maxItemSize = new Vector3(5.5f, 5.5f, 1);
		}

		// The layout position is captured once, and SetItem offsets from it each time, so repeated
		// calls do not add up their shifts.
		_defaultItemPos = _itemPos = Item.transform.localPosition;
		LocalizationManager.OnLocalizeEvent += LocalizationManagerOnLocalizeEvent;
	}

	/// <summary>
	/// Re-applies only the localized Buy or Fix label, and only when the price stored by SetItem is
	/// within the player's latest cash.
	/// </summary>
	private void LocalizationManagerOnLocalizeEvent()
	{
		switch (_currentState)
		{
			case ShopItemState.Current: // Buy
			case ShopItemState.Damaged: // Fix

				var ckmClient = JellyServiceLocator.CkmClient;
				if (_currentPrice <= (ckmClient as CKMClient).LatestPlayerImage.Cash)
				{
					SpecialText.text = _currentState == ShopItemState.Current ? PirateKingStrings.SimpleWords.Buy : PirateKingStrings.SimpleWords.Fix;
				}
				break;
		}
	}

	#endregion

	#region public methods

	public void SetItem(IslandItemType type, int level, ShopItemState state, int price, tk2dSpriteCollectionData spriteCollectionData = null)
	{
		IslandItemType = type;
		// The flag is kept for OnRelease, which passes it to the island build call.
		_isDamaged = state == ShopItemState.Damaged;
		_currentState = state;
		_currentPrice = price;

		#region Mornal Set

		Price.gameObject.SetActive(true);
		Marker.gameObject.SetActive(false);
		FixMarker.gameObject.SetActive(false);
		SpecialText.text = string.Empty;
		Background.SetActive(false);

		// The collider starts off here, and only the Current and Damaged cases turn it back on.
		GetComponent<Collider>().enabled = false;
		Item.color = Color.white;

		Price.topColor = Price.botColor = DefaultTextColor;
		Price.outlineWidth = DefaultStrokeWidth;
		Price.outlineColor = DefaultStrokeColor;
		Price.useOutline = DefaultStrokeWidth > 0;

		#endregion Mornal Set

		switch (state)
		{
			case ShopItemState.Owned:
				{
					Marker.gameObject.SetActive(true);
					Price.gameObject.SetActive(false);
					break;
				}
			case ShopItemState.Current:
			case ShopItemState.Damaged:
				{
					if(state == ShopItemState.Damaged)
					{
						FixMarker.gameObject.SetActive(true);
					}
					
					// Damaged items cost half, truncated: a price of 1001 shows and is checked as
					// 500.
					price = (int)(price * (state == ShopItemState.Damaged ? 0.5f : 1.0f));

					var ckmClient = JellyServiceLocator.CkmClient as CKMClient;
					// When cash is short, the entry keeps the default style and an empty label but
					// stays touchable.
					if (price <= (ckmClient as CKMClient).LatestPlayerImage.Cash)
					{
						Background.SetActive(true);
						Price.topColor = Price.botColor = SpecialTextColor;
						SpecialText.topColor = SpecialText.botColor = SpecialTextColor;
						SpecialText.outlineWidth = Price.outlineWidth = SpecialStrokeWidth;
						SpecialText.outlineColor = Price.outlineColor = SpecialStrokeColor;
						SpecialText.useOutline = Price.useOutline = SpecialStrokeWidth > 0;

						SpecialText.text = state == ShopItemState.Current ? PirateKingStrings.SimpleWords.Buy : PirateKingStrings.SimpleWords.Fix;
					}

					GetComponent<Collider>().enabled = true;

					Price.text = price.ToString("N0");
					Price.Commit();
					break;
				}
			case ShopItemState.Locked:
			{
					Item.color = DisabledColor;

					Price.text = price.ToString("N0");
					Price.Commit();

					break;
				}
			default:
				throw new ArgumentOutOfRangeException("state");
		}

		SpecialText.Commit();

		if (spriteCollectionData != null)
		{
			Item.SetSprite(spriteCollectionData, ItemContainerBase.GetItemName(type, level, false));
		}
		else
		{
			Item.SetSprite(ItemContainerBase.GetItemName(type, level, false));
		}

		Item.RefreshShader();
		// The scale is reset first so the bounds below give the sprite's natural size.
		Item.scale = Vector3.one;

		var bounds = Item.GetBounds().size;
		float minSize;
		// The longer side is fitted into the box: bounds of 11 by 4 with a 5.5 box give a scale of
		// 0.5.
		if (bounds.x >= bounds.y)
		{
			minSize = _maxItemSize.x / bounds.x;
		}
		else
		{
			minSize = _maxItemSize.y / bounds.y;
		}

		Item.scale = Vector3.one * minSize;
		// Centers the sprite's bounds horizontally on the default position and puts the bottom
		// edge of the bounds on it vertically.
		_itemPos.x = _defaultItemPos.x - Item.GetBounds().center.x * Item.transform.localScale.x;
		_itemPos.y = _defaultItemPos.y + (Item.GetBounds().extents.y - Item.GetBounds().center.y) * Item.transform.localScale.y;
		Item.transform.localPosition = _itemPos;
	}
	private void Update()
	{
		// Restores the size on any left-button release, even if OnRelease is not called for this
		// item.
		if(_isPressed && Input.GetMouseButtonUp(0))
		{
			IsPressed = false;
		}
	}
	public void OnTouch()
	{
		// Saves the scale before the press so the tween scales relative to it.
		_originalScale = Item.scale;
		IsPressed = true;
	}

	private void OnValueChanged(float currentValue)
	{
		Item.scale = _originalScale * currentValue;
	}

	public void OnRelease()
	{
		IsPressed = false;
		TutorialManager.Instance.OnShopItemPressed();

		JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.TryBuildingItem(IslandItemType, _isDamaged);
	}

	public void OnDestroy()
	{
		LocalizationManager.OnLocalizeEvent -= LocalizationManagerOnLocalizeEvent;
	}
	#endregion
}
