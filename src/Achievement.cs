using UnityEngine.SocialPlatforms;


/// <summary>
/// A one-step achievement. Any report marks it fully complete.
/// </summary>
public class Achievement {
    public Achievement(string id) {
        Id = id;
    }

    public string Id { get; private set; }

    public bool Completed { get; protected set; }

    public bool Hidden { get; private set; }

    public double PercentCompleted { get; protected set; }

    public virtual void ReportProgress(int amount)
    {
        // The amount is not used; the report is always 100 percent.
        double percentCompleted = 100;
        GameCenterManager.UpdateAchievementProgress(this, percentCompleted, OnReportAchievementProgressComplete);
    }

    protected virtual void OnReportAchievementProgressComplete(bool result) {
        if (result)
        {
            Completed = true;
            PercentCompleted = 100;
            Debugger.Log(string.Format("Successfully reported progress {0}", Id), Debugger.LogLevelType.Log);
        }
        else
        {
            Debugger.Log(string.Format("Failed to report progress {0}", Id), Debugger.LogLevelType.Log);
        }
    }

    /// <summary>
    /// Replaces the local state with the platform's values. The incremental count in subclasses is
    /// not reset.
    /// </summary>
    public void RefreshData(IAchievement achievement)
    {
        Completed = achievement.completed;
        Hidden = achievement.hidden;
        PercentCompleted = achievement.percentCompleted;
    }
}
