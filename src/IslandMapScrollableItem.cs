using UnityEngine;

/// <summary>
/// One completed island on the islands map: its name and the gold it mines a day.
/// Tapping it opens the pirate shop for that island.
/// </summary>
public class IslandMapScrollableItem : MonoBehaviour, ITouchable
{
    public exSpriteFont NameText;
    public exSpriteFont RateText;

    public IslandMap Map { get; set; }
    public int IslandLevel { get; private set; }
    public int DailyGoldRate { get; private set; }
    public string IslandName { get; private set; }

    public void Set(int islandLevel, string islandName, int dailyGoldRate)
    {
        IslandLevel = islandLevel;
        IslandName = islandName;
        DailyGoldRate = dailyGoldRate;
        gameObject.name = "Island " + islandLevel;
        if (NameText != null)
        {
            NameText.text = islandName;
        }
        if (RateText != null)
        {
            RateText.text = string.Format("${0:N0}", dailyGoldRate);
        }
    }

    public void OnTouch()
    {
    }

    public void OnRelease()
    {
        OnPressed();
    }

    public void OnPressed()
    {
        if (Map != null)
        {
            Map.SelectIsland(IslandLevel);
        }
    }
}
