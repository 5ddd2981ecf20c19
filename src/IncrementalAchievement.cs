using System;
using GooglePlayGames;


/// <summary>
/// Counts progress toward a target. The local count goes up only after the platform confirms the
/// increment.
/// </summary>
public class IncrementalAchievement : Achievement {
    private readonly int _targetValue;
    private int _currValue;
    private int _lastValueAddition;

    public IncrementalAchievement(string id, int targetValue) : base(id)
    {
        _targetValue = targetValue;
    }

    public override void ReportProgress(int amount)
    {
        // Only the latest amount is kept. If a second report starts before the first one
        // completes, the first amount is lost, and the second is added once for each completion.
        _lastValueAddition = amount;
        PlayGamesPlatform.Instance.IncrementAchievement(Id, amount, OnReportAchievementProgressComplete);
    }

    protected override void OnReportAchievementProgressComplete(bool result)
    {
        if (result)
        {
            UpdateProgress();
            Debugger.Log(string.Format("Successfully reported progress {0}", Id), Debugger.LogLevelType.Log);
        }
        else
        {
            Debugger.Log(string.Format("Failed to report progress {0}", Id), Debugger.LogLevelType.Log);
        }
    }

    private void UpdateProgress()
    {
        _currValue += _lastValueAddition;
        // For example, 250 of a 500 target gives 50 percent. Completed requires an almost exact
        // 100 percent, so overshooting the target leaves it false.
        PercentCompleted = (double)_currValue / _targetValue * 100;
        Completed = Math.Abs(PercentCompleted - 100) < 0.01f;
    }
}
