/// <summary>
/// Steps of the first-session tutorial, numbered like TutorialManager.TutorialState so the two can
/// be compared as ints: the start steps run from spinning the slot machine to the first attack.
/// </summary>
public enum TutorialState
{
    Start_SpinningSlotMachine = 1,
    Start_ViewingAttackingComplete = 4
}
