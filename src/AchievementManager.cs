using System;
using System.Collections.Generic;
using PirateKingsConfigurationEditor;
using UnityEngine;
using UnityEngine.SocialPlatforms;


/// <summary>
/// Maps game events to platform achievements. The ids are chosen once, from the development flag,
/// when the class is first used.
/// </summary>
public static class AchievementManager
{
    private enum AchievementType
    {
        SameFlagAttack,
        SameAvatarAttack,
        SameFlagAvatarAttack,
        Steal_50M,
        Steal_100M,
        Steal_1B,
        WatchCredits,
        ChangeAvatar,
        FindTalviVo_20,
        Attacker_50
    }
    #region google play achievement consts

    /// <summary>
    /// Stolen amounts are counted in units of 100000. For example, a 250000 steal adds 2 steps, and
    /// integer division drops the remainder.
    /// </summary>
    private const int STEAL_STEP = 100000;

    private const string PRINCE_OF_THIEVES_DEV = "ACHIEVEMENT_ID_PRINCE_OF_THIEVES_DEV";
    private const string MASTER_THIEF_DEV = "ACHIEVEMENT_ID_MASTER_THIEF_DEV";
    private const string THIEF_DEV = "ACHIEVEMENT_ID_THIEF_DEV";
    private const string JOLLY_DOUBLE_DEV = "ACHIEVEMENT_ID_JOLLY_DOUBLE_DEV";
    private const string OCEAN_TWINS_DEV = "ACHIEVEMENT_ID_OCEAN_TWINS_DEV";
    private const string DOPPELGANGER_DEV = "ACHIEVEMENT_ID_DOPPELGANGER_DEV";
    private const string JOLLY_ROGER_DEV = "ACHIEVEMENT_ID_JOLLY_ROGER_DEV";
    private const string THANKS_GIVER_DEV = "ACHIEVEMENT_ID_THANKS_GIVER_DEV";
    private const string MENACE_DEV = "ACHIEVEMENT_ID_MENACE_DEV";
    private const string DETECTIVE_DEV = "ACHIEVEMENT_ID_DETECTIVE_DEV";

    private const string PRINCE_OF_THIEVES_PROD = "ACHIEVEMENT_ID_PRINCE_OF_THIEVES_PROD";
    private const string MASTER_THIEF_PROD = "ACHIEVEMENT_ID_MASTER_THIEF_PROD";
    private const string THIEF_PROD = "ACHIEVEMENT_ID_THIEF_PROD";
    private const string JOLLY_DOUBLE_PROD = "ACHIEVEMENT_ID_JOLLY_DOUBLE_PROD";
    private const string OCEAN_TWINS_PROD = "ACHIEVEMENT_ID_OCEAN_TWINS_PROD";
    private const string DOPPELGANGER_PROD = "ACHIEVEMENT_ID_DOPPELGANGER_PROD";
    private const string JOLLY_ROGER_PROD = "ACHIEVEMENT_ID_JOLLY_ROGER_PROD";
    private const string THANKS_GIVER_PROD = "ACHIEVEMENT_ID_THANKS_GIVER_PROD";
    private const string MENACE_PROD = "ACHIEVEMENT_ID_MENACE_PROD";
    private const string DETECTIVE_PROD = "ACHIEVEMENT_ID_DETECTIVE_PROD";

    #endregion
    private static readonly Dictionary<AchievementType, Achievement> _achievements;
    private static readonly Dictionary<string, AchievementType> _achievementTypesById;

    static AchievementManager()
    {
        //google play achievements
        bool isAchievementDev = PirateKingsClientMasterConfiguration.Instance.IsDevelopment;

        _achievements = new Dictionary<AchievementType, Achievement>
        {
            {AchievementType.Steal_1B, new IncrementalAchievement(isAchievementDev ? PRINCE_OF_THIEVES_DEV : PRINCE_OF_THIEVES_PROD, 10000)},
            {AchievementType.Steal_100M, new IncrementalAchievement(isAchievementDev ? MASTER_THIEF_DEV : MASTER_THIEF_PROD, 1000)},
            {AchievementType.Steal_50M, new IncrementalAchievement(isAchievementDev ? THIEF_DEV : THIEF_PROD, 500)},
            {AchievementType.SameFlagAttack, new Achievement(isAchievementDev ? JOLLY_DOUBLE_DEV : JOLLY_DOUBLE_PROD)},
            {AchievementType.SameAvatarAttack, new Achievement(isAchievementDev ? OCEAN_TWINS_DEV : OCEAN_TWINS_PROD)},
            {AchievementType.SameFlagAvatarAttack, new Achievement(isAchievementDev ? DOPPELGANGER_DEV : DOPPELGANGER_PROD)},
            {AchievementType.ChangeAvatar, new Achievement(isAchievementDev ? JOLLY_ROGER_DEV : JOLLY_ROGER_PROD)},
            {AchievementType.WatchCredits, new Achievement(isAchievementDev ? THANKS_GIVER_DEV : THANKS_GIVER_PROD)},
            {AchievementType.Attacker_50, new IncrementalAchievement(isAchievementDev ? MENACE_DEV : MENACE_PROD, 50)},
            {AchievementType.FindTalviVo_20, new IncrementalAchievement(isAchievementDev ? DETECTIVE_DEV : DETECTIVE_PROD, 20)},
        };

        _achievementTypesById = new Dictionary<string, AchievementType>
        {
            {isAchievementDev ? PRINCE_OF_THIEVES_DEV : PRINCE_OF_THIEVES_PROD, AchievementType.Steal_1B},
            {isAchievementDev ? MASTER_THIEF_DEV : MASTER_THIEF_PROD, AchievementType.Steal_100M},
            {isAchievementDev ? THIEF_DEV : THIEF_PROD, AchievementType.Steal_50M},
            {isAchievementDev ? JOLLY_DOUBLE_DEV : JOLLY_DOUBLE_PROD, AchievementType.SameFlagAttack},
            {isAchievementDev ? OCEAN_TWINS_DEV : OCEAN_TWINS_PROD, AchievementType.SameAvatarAttack},
            {isAchievementDev ? DOPPELGANGER_DEV : DOPPELGANGER_PROD, AchievementType.SameFlagAvatarAttack},
            {isAchievementDev ? JOLLY_ROGER_DEV : JOLLY_ROGER_PROD, AchievementType.ChangeAvatar},
            {isAchievementDev ? THANKS_GIVER_DEV : THANKS_GIVER_PROD, AchievementType.WatchCredits},
            {isAchievementDev ? MENACE_DEV : MENACE_PROD, AchievementType.Attacker_50},
            {isAchievementDev ? DETECTIVE_DEV : DETECTIVE_PROD, AchievementType.FindTalviVo_20},
        };

    }

    public static void OnAttack(bool didHit, bool wasLastItem, bool sameAvatar)
    {
        //report attack count
        UpdateAchievementProgress(AchievementType.Attacker_50, 1);

        //report wasLastItem
        if (didHit && wasLastItem)
            UpdateAchievementProgress(AchievementType.SameFlagAttack, 1);

        //report sameAvatar
        if (sameAvatar)
            UpdateAchievementProgress(AchievementType.SameFlagAvatarAttack, 1);
    }

    public static void OnAttackRandom(bool isSameIsland)
    {
        //report sameIsland
        if (isSameIsland)
            UpdateAchievementProgress(AchievementType.SameAvatarAttack, 1);

    }

    public static void OnSteal(int stealAmount, bool didStealFromTalviVo)
    {
        // Steals below one step add 0 steps to each steal achievement, but they are still
        // reported.
        stealAmount = stealAmount / STEAL_STEP;

        //report stealAmount
        UpdateAchievementProgress(AchievementType.Steal_1B, stealAmount);
        UpdateAchievementProgress(AchievementType.Steal_100M, stealAmount);
        UpdateAchievementProgress(AchievementType.Steal_50M, stealAmount);

        if (didStealFromTalviVo)
            UpdateAchievementProgress(AchievementType.FindTalviVo_20, 1);
    }

    public static void OnWatchCredits()
    {
        //report watchCredits
        UpdateAchievementProgress(AchievementType.WatchCredits, 1);
    }

    public static void OnAvatarChange()
    {
        //report changeAvatar
        UpdateAchievementProgress(AchievementType.ChangeAvatar, 1);
    }

    /// <summary>
    /// Types with no registered achievement are ignored without any message.
    /// </summary>
    private static void UpdateAchievementProgress(AchievementType achievement, int value)
    {
        if (_achievements.ContainsKey(achievement))
        {
            _achievements[achievement].ReportProgress(value);
        }
    }

    public static void RefreshAchievements()
    {
        Social.Active.LoadAchievements(OnLoadAchievementsComplete);
    }

    /// <summary>
    /// Only ids registered for an AchievementType update local data.
    /// </summary>
    private static void OnLoadAchievementsComplete(IAchievement[] achievements)
    {
        foreach (IAchievement achievement in achievements)
        {
            AchievementType achievementType;
            if (achievement.id != null && _achievementTypesById.TryGetValue(achievement.id, out achievementType))
            {
                if (_achievements.ContainsKey(achievementType))
                {
                    _achievements[achievementType].RefreshData(achievement);
                }
            }
        }
    }

    public static void OnDefend()
    {
    }

    public static void OnIslandComplete(int islandID)
    {
    }

    public static void OnCollectStar()
    {
    }

    public static void OnVisitIsland()
    {
    }

    public static void OnChestOpen()
    {
    }

    public static void OnDailySpin()
    {
    }

    public static void OnCashGain(int cashAmount)
    {
    }

    public static void OnFBConnect()
    {
    }

    public static void OnBuyItem(int itemPrice)
    {
    }
}
