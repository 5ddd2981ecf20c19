using System.Collections;
using PirateKings.GUI.Popups;
using UnityEngine;

/// <summary>
/// The "my islands" popup: the completed islands map and, unless asked not to, the gold bucket's
/// claim bar.
/// </summary>
public class IslandMapPopup : MonoBehaviour
{
    public IslandMap IslandMap;
    public ClaimProgressBarView ClaimBar;
    public float ShowTime = 0.3f;

    public bool IsOpen
    {
        get { return IslandMap != null && IslandMap.IsOpen; }
    }

    /// <summary>
    /// Coroutine: opens the map of completed islands with the claim bar.
    /// </summary>
    public IEnumerator Show(bool fromIslandView = true)
    {
        yield return StartCoroutine(Open(true));
    }

    public IEnumerator ShowWithoutClaimMenu()
    {
        yield return StartCoroutine(Open(false));
    }

    private IEnumerator Open(bool showClaimMenu)
    {
        if (IsOpen)
        {
            yield break;
        }
        gameObject.SetActive(true);
        FindParts();
        var collector = IslandCashCollector.Instance;
        if (collector != null && collector.IsEnabled && collector.IsLocked)
        {
            Debug.Log(string.Format("My islands open after island {0}", collector.LockLevel));
        }
        IslandMap.Open(IslandManager.Instance.PlayerIsland.CurrentLevel);
        if (ClaimBar != null)
        {
            if (showClaimMenu)
            {
                ClaimBar.SlideUp();
            }
            else
            {
                ClaimBar.SlideDown();
            }
        }
        yield return new WaitForSeconds(ShowTime);
    }

    private void FindParts()
    {
        if (IslandMap == null)
        {
            IslandMap = GetComponentInChildren<IslandMap>(true) ?? gameObject.AddComponent<IslandMap>();
        }
        if (ClaimBar == null)
        {
            ClaimBar = GetComponentInChildren<ClaimProgressBarView>(true);
        }
    }

    /// <summary>
    /// The popup's close button.
    /// </summary>
    public void OnCloseButtonClick()
    {
        StartCoroutine(Hide());
    }

    public IEnumerator Hide()
    {
        if (ClaimBar != null)
        {
            ClaimBar.SlideDown();
        }
        yield return StartCoroutine(GUIManager.Instance.CloseMap());
        // The islands tutorial keeps the side menu away only while its map is up.
        if (CompletedIslandsTutorial.Instance.IsRunning)
        {
            GUIManager.Instance.ShowSideMenu();
        }
    }
}
