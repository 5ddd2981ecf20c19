using System;
using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.DataObjects;

/// <summary>
/// The player's completed islands: how many worker pirates each one has, what the next pirate
/// costs, the gold they mine per hour, and the shared bucket that fills until it is claimed. The
/// bucket amount the server last sent grows locally at the mining rate, up to the bucket's cap.
/// </summary>
public static class CompletedIslandsDataManager
{
    /// <summary>
    /// The bucket holds this many hours of the total mining rate.
    /// </summary>
    private const int BUCKET_CAP_HOURS = 48;

    private static readonly Dictionary<int, CompletedIslandEconomy> _economies = new Dictionary<int, CompletedIslandEconomy>();
    private static readonly Dictionary<int, int> _upgradeLevels = new Dictionary<int, int>();
    private static int _serverBucketAmount;
    private static DateTime _serverBucketTime = DateTime.UtcNow;

    public static void Init(List<CompletedIslandEconomy> economies, int roiDays, List<CompletedIslandData> islands, int currentBucketCashAmount)
    {
        _economies.Clear();
        _upgradeLevels.Clear();
        if (economies != null)
        {
            for (var i = 0; i < economies.Count; i++)
            {
                if (economies[i] != null)
                {
                    _economies[economies[i].IslandIndex > 0 ? economies[i].IslandIndex : i + 1] = economies[i];
                }
            }
        }
        if (islands != null)
        {
            foreach (var island in islands)
            {
                if (island != null)
                {
                    _upgradeLevels[island.IslandIndex] = island.UpgradeLevel;
                }
            }
        }
        UpdateServerCashBucketAmount(currentBucketCashAmount);
    }

    /// <summary>
    /// Adds the island just finished, with no pirates yet.
    /// </summary>
    public static void RegisterAdditionalEconomy(CompletedIslandEconomy economy, byte islandIndex)
    {
        // The bucket keeps what it mined so far at the old rate.
        UpdateServerCashBucketAmount(GetCurrentBucketCashAmount());
        if (economy != null)
        {
            _economies[islandIndex] = economy;
        }
        if (!_upgradeLevels.ContainsKey(islandIndex))
        {
            _upgradeLevels[islandIndex] = 0;
        }
    }

    public static void RegisterCompletedIslandLevelUp(byte islandIndex)
    {
        int level;
        _upgradeLevels.TryGetValue(islandIndex, out level);
        _upgradeLevels[islandIndex] = level + 1;
    }

    public static void UpdateServerCashBucketAmount(int amount)
    {
        _serverBucketAmount = amount;
        _serverBucketTime = DateTime.UtcNow;
    }

    public static int GetCompletedIslandUpgradeLevel(int islandIndex)
    {
        int level;
        return _upgradeLevels.TryGetValue(islandIndex, out level) ? level : 0;
    }

    public static int GetTotalPirateAmount()
    {
        var total = 0;
        foreach (var level in _upgradeLevels.Values)
        {
            total += level;
        }
        return total;
    }

    /// <summary>
    /// The price of the upgradeLevel-th pirate of the island (1 is the first); 0 past the last one.
    /// </summary>
    public static int GetUpgradePrice(int islandIndex, int upgradeLevel)
    {
        CompletedIslandEconomy economy;
        if (!_economies.TryGetValue(islandIndex, out economy) || economy.UpgradePrices == null ||
            upgradeLevel < 1 || upgradeLevel > economy.UpgradePrices.Length)
        {
            return 0;
        }
        return economy.UpgradePrices[upgradeLevel - 1];
    }

    /// <summary>
    /// Gold per hour the island mines with upgradeLevel pirates.
    /// </summary>
    public static int GetIslandProductionRate(byte islandIndex, int upgradeLevel)
    {
        CompletedIslandEconomy economy;
        if (!_economies.TryGetValue(islandIndex, out economy) || economy.DailyIncome == null || economy.DailyIncome.Length == 0)
        {
            return 0;
        }
        var level = Math.Max(0, Math.Min(upgradeLevel, economy.DailyIncome.Length - 1));
        return (int)Math.Round(economy.DailyIncome[level] / 24f);
    }

    /// <summary>
    /// The island's rate with upgradeLevel pirates as a percentage of its rate with every pirate.
    /// </summary>
    public static int GetRelativeProductionRate(byte islandIndex, int upgradeLevel)
    {
        CompletedIslandEconomy economy;
        if (!_economies.TryGetValue(islandIndex, out economy) || economy.DailyIncome == null || economy.DailyIncome.Length == 0)
        {
            return 0;
        }
        var max = GetIslandProductionRate(islandIndex, economy.DailyIncome.Length - 1);
        return max == 0 ? 0 : GetIslandProductionRate(islandIndex, upgradeLevel) * 100 / max;
    }

    /// <summary>
    /// Gold per hour all completed islands mine together.
    /// </summary>
    public static int GetTotalCashRate()
    {
        var total = 0;
        foreach (var island in _upgradeLevels)
        {
            total += GetIslandProductionRate((byte)island.Key, island.Value);
        }
        return total;
    }

    public static int GetAbsoluteMaxBucketCap()
    {
        return GetTotalCashRate() * BUCKET_CAP_HOURS;
    }

    /// <summary>
    /// What the bucket holds now: the server's amount plus what was mined since, up to the cap.
    /// </summary>
    public static int GetCurrentBucketCashAmount()
    {
        var hours = (DateTime.UtcNow - _serverBucketTime).TotalHours;
        var amount = _serverBucketAmount + (long)(GetTotalCashRate() * hours);
        var cap = GetAbsoluteMaxBucketCap();
        return (int)Math.Max(0, Math.Min(amount, Math.Max(cap, _serverBucketAmount)));
    }
}
