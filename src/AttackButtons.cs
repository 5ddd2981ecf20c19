/*
 * Holds the five attack buttons as a singleton. Init attaches an AttackButton to each and fixes
 * the order in Buttons as Animals, Building, Nature, Ships, Artifacts. SetAttackButtonsVisibility
 * shows or hides them in that order, waiting for each Show coroutine before starting the next. It
 * also toggles a label when the attack island has no items. AttackClicked parses a button's string
 * into an item type and starts the attack coroutine. Init must run first, because Buttons holds
 * nulls until then.
 */
using System;
using System.Collections;
using UnityEngine;

public class AttackButtons : JellySingleton<AttackButtons, AttackButtons>
{
    public UIButton AnimalAttackButton;
    public UIButton BuildingAttackButton;
    public UIButton NatureAttackButton;
    public UIButton ShipAttackButton;
    public UIButton TreasureAttackButton;

    [SerializeField] private ScaleInOut _noItemsTextLabel;

    /// <summary>
    /// AttackButton.Show walks this array for overlap checks, so every slot must be filled before
    /// any button is shown.
    /// </summary>
    public readonly AttackButton[] Buttons = new AttackButton[5];

    public void AttackClicked(string targetItem)
    {
        // The string must exactly match an IslandItemType name, or Enum.Parse throws.
        IslandItemType type = (IslandItemType)Enum.Parse(typeof(IslandItemType), targetItem);

        StartCoroutine(JellySingletonHolder<AttackManager, AttackManager>.Instance.Attack(type));
    }

    public override void Init()
    {
        NatureAttackButton.Initialize();
        BuildingAttackButton.Initialize();
        TreasureAttackButton.Initialize();
        AnimalAttackButton.Initialize();
        ShipAttackButton.Initialize();

        // Every button starts at zero scale, so its first show grows it from nothing.
        NatureAttackButton.transform.localScale = BuildingAttackButton.transform.localScale = TreasureAttackButton.transform.localScale = AnimalAttackButton.transform.localScale = ShipAttackButton.transform.localScale = Vector3.zero;

        // Init
        var button = AnimalAttackButton.gameObject.AddComponent<AttackButton>();
        button.Type = IslandItemType.Animals;
        // AttackButton reads this sprite's bounds to size the overlap spacing.
        button.Sprite = button.GetComponent<tk2dSprite>();
        Buttons[0] = button;

        button = BuildingAttackButton.gameObject.AddComponent<AttackButton>();
        button.Type = IslandItemType.Building;
        button.Sprite = button.GetComponent<tk2dSprite>();
        Buttons[1] = button;

        button = NatureAttackButton.gameObject.AddComponent<AttackButton>();
        button.Type = IslandItemType.Nature;
        button.Sprite = button.GetComponent<tk2dSprite>();
        Buttons[2] = button;

        button = ShipAttackButton.gameObject.AddComponent<AttackButton>();
        button.Type = IslandItemType.Ships;
        button.Sprite = button.GetComponent<tk2dSprite>();
        Buttons[3] = button;

        button = TreasureAttackButton.gameObject.AddComponent<AttackButton>();
        button.Type = IslandItemType.Artifacts;
        button.Sprite = button.GetComponent<tk2dSprite>();
        Buttons[4] = button;
    }

    public IEnumerator SetAttackButtonsVisibility(bool isVisible)
    {
        // The label shows only while buttons are being shown and the island has no items; hiding
        // always clears it.
        _noItemsTextLabel.IsDisplayed = isVisible && !JellySingletonHolder<IslandManager, IslandManager>.Instance.AttackIsland.HasItems;

        foreach (var button in Buttons)
        {
            // Sequential: each button waits for the previous one, so it tests overlap against
            // buttons already placed.
            yield return StartCoroutine(button.Show(isVisible));
        }
    }
}
