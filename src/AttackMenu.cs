/*
 * Holds the attack screen's current target and its revenge list. Show passes the target's name to
 * the top menu as a title. A revenge pick is checked against the stored list, marked as revenge
 * and handed to the island manager after the attack buttons start hiding. Hide, Reset and friend
 * updates do nothing.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The attack screen's top menu: the current target, and the revenge list of players who attacked
/// or raided the player, who can be chosen instead.
/// </summary>
public class AttackMenu : JellySingleton<AttackMenu, AttackMenu>, ITopMenuContentLegacy
{
    /// <summary>
    /// Starts empty, not null, so the bounds check in ChooseRevengeTarget works before any update.
    /// </summary>
    private SimplePlayer[] _revengeList = new SimplePlayer[0];

    public SimplePlayer CurrentTarget { get; private set; }

    public IEnumerator Show()
    {
        string title = CurrentTarget != null ? CurrentTarget.Name : null;
        yield return StartCoroutine(TopMenu.Instance.Show(this, null, false, title, true));
    }

    public void Hide()
    {
    }

    public void Reset()
    {
    }

    public void ShowTarget(SimplePlayer target)
    {
        CurrentTarget = target;
        if (target != null)
        {
            Debugger.Log("Attack target: " + target.Name + " (" + target.PlayerType + ")");
        }
    }

    public void UpdateRevengeList(SimplePlayer randomTarget, SimplePlayer[] revengeList)
    {
        // A null list becomes empty; any later pick is then ignored.
        _revengeList = revengeList ?? new SimplePlayer[0];
        for (int i = 0; i < _revengeList.Length; i++)
        {
            Debugger.Log("Revenge target " + i + ": " + _revengeList[i].Name);
        }
    }

    public void UpdateFriendsList(SimplePlayer[] friends, bool clear)
    {
    }

    public void ChooseRevengeTarget(int revengeIndex)
    {
        if (revengeIndex >= 0 && revengeIndex < _revengeList.Length)
        {
            SimplePlayer target = _revengeList[revengeIndex];
            // Changes the shared player object itself, so any other holder of that object also
            // sees it as a revenge target.
            target.PlayerType = SimplePlayer.SimplePlayerType.Revenge;
            ChooseTarget(target, revengeIndex);
        }
    }

    private void ChooseTarget(SimplePlayer target, int revengeIndex)
    {
        // Both coroutines run on this object and neither is awaited, so the new target starts
        // loading while the buttons hide.
        StartCoroutine(JellySingletonHolder<AttackButtons, AttackButtons>.Instance.SetAttackButtonsVisibility(false));
        StartCoroutine(Services.OtherPlayerIslandManager.ChooseNewTargetCoroutine(target, revengeIndex, true, null));
    }
}
