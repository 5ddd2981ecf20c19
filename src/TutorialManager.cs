using MideRel;

/// <summary>
/// The first-session tutorial's state and what it allows. The guided tutorial is not part of this
/// build: Initialize moves straight to Ended, so every screen and swipe is allowed and the
/// tutorial hooks do nothing.
/// </summary>
public class TutorialManager : JellySingleton<TutorialManager, TutorialManager>
{
    /// <summary>
    /// Ordered as the tutorial runs; the global TutorialState shares these numbers.
    /// </summary>
    public enum TutorialState
    {
        None = 0,
        Playing = 1,
        BasicGame = 2,
        ShowSeaLevelFirstTime = 3,
        AbandonAllOtherShips = 4,
        BeforeFirstItemBought = 5,
        ReturnToWheel = 6,
        Ended = 7
    }

    public TutorialState CurrentState { get; private set; }

    public bool InTutorial
    {
        get { return CurrentState != TutorialState.None && CurrentState != TutorialState.Ended; }
    }

    public bool CanFreeSwipe
    {
        get { return !InTutorial; }
    }

    public bool CanSwipeToIsland
    {
        get { return !InTutorial; }
    }

    public bool CanSwipeToWheel
    {
        get { return !InTutorial; }
    }

    public bool ShowNameOverIsland
    {
        get { return !InTutorial; }
    }

    public bool ShowSideMenu
    {
        get { return !InTutorial; }
    }

    public bool ShowTopMenu
    {
        get { return !InTutorial; }
    }

    public bool ShowShop
    {
        get { return !InTutorial; }
    }

    /// <summary>
    /// The tutorial's one-item shop; never shown outside the tutorial.
    /// </summary>
    public bool ShowFakeShop
    {
        get { return InTutorial; }
    }

    public void Initialize()
    {
        SetState(TutorialState.Ended);
    }

    public void ShowClickLeaderboardAnimation()
    {
    }

    public void OnRedButtonPress()
    {
    }

    public void OnShopItemPressed()
    {
    }

    public void OnShopOpenStateChange(bool isShopOpen)
    {
    }

    public void OnCloseDaily()
    {
    }

    public void OnWheelView()
    {
    }

    public void OnIslandView()
    {
    }

    public void OnSpinsPopupClosed()
    {
    }

    public void OnCloseLeaderboard()
    {
    }

    public void OnStarCollected()
    {
    }

    public void OnEnterName(bool didPressContinue, bool didPressSkip, bool isCurrentNameDefaultOne)
    {
    }

    private void SetState(TutorialState state)
    {
        var oldState = CurrentState;
        CurrentState = state;
        if (oldState == state)
        {
            return;
        }
        Debugger.Log(string.Format("Tutorial state: {0} -> {1}", oldState, state));
        var events = JellyServiceLocator.GameplayEventBus;
        if (events != null)
        {
            events.ReportTutorialStateChanged(oldState, state);
        }
    }
}
