using System.Collections;
using MideRel;
using UnityEngine;

/// <summary>
/// Shows another player's island on the attack island: the random attack target, a friend or a
/// revenge target chosen in the attack menu, or a player viewed from the leaderboard.
/// </summary>
public class OtherPlayerIslandManager : MonoBehaviour
{
    public bool DidReachIslandView { get; set; }
    public bool ViewIslandLoaded { get; set; }
    public SimplePlayer CurrentPlayer { get; set; }
    public PlayerIsland RandomIsland { get; set; }

    /// <summary>
    /// Index of the current target in the spin's revenge list (sent with a revenge attack), -1 when
    /// the target is not a revenge target.
    /// </summary>
    public int RevengeIndex { get; set; } = -1;

    private Island AttackIsland
    {
        get { return JellySingletonHolder<IslandManager, IslandManager>.Instance.AttackIsland; }
    }

    /// <summary>
    /// Readies the attack island for an attack (true) or for viewing (false).
    /// </summary>
    public IEnumerator ChangeIslandState(bool isAttack)
    {
        AttackIsland.gameObject.SetActive(true);
        AttackIsland.Type = isAttack ? Island.IslandType.AttackIsland : Island.IslandType.ViewIsland;
        if (isAttack)
        {
            RevengeIndex = -1;
        }
        yield break;
    }

    public void OnLoadedIslandItems(Island island)
    {
        ViewIslandLoaded = true;
    }

    /// <summary>
    /// Makes target the attack target: its island is loaded (given, or asked from the server for a
    /// revenge target) and the attack buttons are shown again.
    /// </summary>
    public IEnumerator ChooseNewTargetCoroutine(SimplePlayer target, int revengeIndex, bool reloadIsland, PlayerIsland island)
    {
        RevengeIndex = revengeIndex;
        CurrentPlayer = target;
        JellySingletonHolder<AttackManager, AttackManager>.Instance.SetNewTarget(target);
        if (island == null && reloadIsland)
        {
            bool answered = false;
            System.Action<ViewIslandResponse> onIsland = response =>
            {
                if (response != null && response.IsValid)
                {
                    island = response.WantedIsland;
                }
                answered = true;
            };
            if (revengeIndex >= 0)
            {
                JellyServiceLocator.CkmClient.ViewRevengeIsland(revengeIndex, onIsland);
            }
            else
            {
                JellyServiceLocator.CkmClient.ViewPlayerIsland(target.SecretKey, onIsland);
            }
            while (!answered)
            {
                yield return null;
            }
        }
        if (island != null)
        {
            ViewIslandLoaded = false;
            yield return StartCoroutine(AttackIsland.SetItems(island, OnLoadedIslandItems));
            while (!ViewIslandLoaded)
            {
                yield return null;
            }
        }
        yield return StartCoroutine(JellySingletonHolder<AttackButtons, AttackButtons>.Instance.SetAttackButtonsVisibility(true));
    }

    /// <summary>
    /// Shows a player's island (from the leaderboard) without attacking it.
    /// </summary>
    public void ShowIslandT(SimplePlayer player, int itemIndex)
    {
        CurrentPlayer = player;
        Debugger.Log("Viewing the island of " + player.Name);
        JellyServiceLocator.CkmClient.ViewPlayerIsland(player.SecretKey, response =>
        {
            if (response == null || !response.IsValid || response.WantedIsland == null)
            {
                return;
            }
            StartCoroutine(ShowIsland(player, response.WantedIsland));
        });
    }

    private IEnumerator ShowIsland(SimplePlayer player, PlayerIsland island)
    {
        yield return StartCoroutine(ChangeIslandState(false));
        ViewIslandLoaded = false;
        yield return StartCoroutine(AttackIsland.SetItems(island, OnLoadedIslandItems));
        AttackIsland.ShowAvatar(player, false, true);
        yield return StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.ViewIsland));
    }

    public void ReturnToWheel()
    {
        AttackIsland.HideAvatar();
        StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.Wheel));
    }
}
