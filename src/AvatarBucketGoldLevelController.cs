using MideRel;
using UnityEngine;

/// <summary>
/// Handles which gold level object of the bucket within the Inky visual is shown. A locked island shows the full level, otherwise the level follows the island's gold percentage.
/// Finding the gold level objects is done by their index, so the order of these objects is important!
/// </summary>
public class AvatarBucketGoldLevelController : MonoBehaviour
{
    [SerializeField] private GameObject[] _goldLevels;

    /// <summary>
    /// Shows the current level right away, then follows change events. Unsubscribing first stops a
    /// second Awake from adding a duplicate handler.
    /// </summary>
    private void Awake()
    {
        ChangeBucketGoldLevelOnAwake();
        JellyServiceLocator.GameplayEventBus.BucketGoldLevelChanged -= ChangeBucketGoldLevel;
        JellyServiceLocator.GameplayEventBus.BucketGoldLevelChanged += ChangeBucketGoldLevel;
    }


    private void ChangeBucketGoldLevelOnAwake()
    {
        // A locked island shows a full bucket, which is level 1.
        float newGoldLevel = JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.IsLocked ? 1f : JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.GoldPercentage;
        ChangeBucketGoldLevel(newGoldLevel);
    }
    
    /// <summary>
    /// Chosen gold level is the last one that is less than or equal to the percentage
    /// Example: With 8 gold levels each level represents 12.5% of the full bucket. 
    /// With a 0.3 percent input, level 3 is chosen. (percentage = 0.3 , 3 - 1 = 2)
    /// </summary>
    private void ChangeBucketGoldLevel(float goldPercentage)
    {
        int goldLevelIndex = PercentageToArrayIndex(_goldLevels.Length, goldPercentage);
        for (int i = 0; i < _goldLevels.Length; ++i)
        {
            _goldLevels[i].SetActive(i == goldLevelIndex);
        }
    }
    
    /// <summary>
    /// Example: 8 levels at 0.3 gives ceil(2.4) = 3, minus 1 = index 2. Zero gives -1, which clamps
    /// to 0. The upper bound is the length itself, so a value above 1 can produce an index that
    /// matches no object and hides them all.
    /// </summary>
    public int PercentageToArrayIndex(int arrayLength, float percentage)
    {
        return Mathf.Clamp(Mathf.CeilToInt(arrayLength * percentage) - 1, 0, arrayLength);
    }

    private void OnDestroy()
    {
        // Unsubscribing on destroy stops the event bus from calling back into a destroyed object.
        JellyServiceLocator.GameplayEventBus.BucketGoldLevelChanged -= ChangeBucketGoldLevel;
    }
}
