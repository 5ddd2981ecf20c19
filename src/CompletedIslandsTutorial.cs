using MideRel;
using UnityEngine;

/// <summary>
/// The first visit to the completed islands: once the feature unlocks and no worker pirate has
/// been hired, the islands map opens and the steps (pirate hired, gold claimed) are reported on
/// the gameplay event bus until the player has claimed gold once.
/// </summary>
public class CompletedIslandsTutorial : JellySingleton<CompletedIslandsTutorial, CompletedIslandsTutorial>
{
    public enum TutorialStates
    {
        None,
        MapOpened,
        PirateBought,
        FasterPiratesBought,
        GoldClaimed,
        Ended
    }

    private const string DONE_KEY = "CompletedIslandsTutorialDone";

    public TutorialStates CurrentState { get; private set; }

    public bool IsRunning
    {
        get { return CurrentState != TutorialStates.None && CurrentState != TutorialStates.Ended; }
    }

    /// <summary>
    /// Starts the tutorial when it is due; true when it started (the caller then leaves the menus
    /// to it).
    /// </summary>
    public bool TryStartingIslandsTutorial()
    {
        var collector = IslandCashCollector.Instance;
        if (IsRunning || PlayerPrefs.GetInt(DONE_KEY, 0) == 1 || collector == null || !collector.IsEnabled ||
            collector.IsLocked || CompletedIslandsDataManager.GetTotalPirateAmount() > 0 ||
            IslandManager.Instance.PlayerIsland.CurrentLevel <= 1)
        {
            return false;
        }

        collector.PurchasedPirateSuccess -= OnPirateBought;
        collector.PurchasedPirateSuccess += OnPirateBought;
        collector.ClaimGoldSuccess -= OnGoldClaimed;
        collector.ClaimGoldSuccess += OnGoldClaimed;
        Debug.Log("Your finished islands can mine gold: hire a worker pirate");
        EnterState(TutorialStates.MapOpened);
        StartCoroutine(GUIManager.Instance.IslandMapPopup.Show(false));
        return true;
    }

    private void OnPirateBought()
    {
        EnterState(TutorialStates.PirateBought);
        GUIManager.Instance.ShowSideMenu();
    }

    private void OnGoldClaimed(int amount)
    {
        EnterState(TutorialStates.GoldClaimed);
        EnterState(TutorialStates.Ended);
        PlayerPrefs.SetInt(DONE_KEY, 1);
        var collector = IslandCashCollector.Instance;
        collector.PurchasedPirateSuccess -= OnPirateBought;
        collector.ClaimGoldSuccess -= OnGoldClaimed;
    }

    private void EnterState(TutorialStates state)
    {
        var bus = JellyServiceLocator.GameplayEventBus;
        if (CurrentState != TutorialStates.None)
        {
            bus.ReportCompletedIslandsTutorialCurrentStateExited(CurrentState);
        }
        CurrentState = state;
        bus.ReportCompletedIslandsTutorialStateEntered(state);
    }
}
