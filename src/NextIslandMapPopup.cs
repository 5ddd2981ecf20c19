using System.Collections;
using UnityEngine;

/// <summary>
/// The popup that carries the next-island map during the finish-island sequence: shown, lowered
/// when the ship arrives, then closed and destroyed.
/// </summary>
public class NextIslandMapPopup : MonoBehaviour
{
    public NextIslandMap NextIslandMap;
    public float ShowTime = 0.3f;
    public float CloseTime = 0.5f;

    private void Awake()
    {
        FindMap();
    }

    private void FindMap()
    {
        if (NextIslandMap == null)
        {
            NextIslandMap = GetComponentInChildren<NextIslandMap>(true) ?? gameObject.AddComponent<NextIslandMap>();
        }
    }

    /// <summary>
    /// Coroutine: ends once the popup is up and the map starts unfolding.
    /// </summary>
    public IEnumerator Show()
    {
        FindMap();
        gameObject.SetActive(true);
        Debug.Log("Sailing to the next island");
        yield return new WaitForSeconds(ShowTime);
        NextIslandMap.Unfold();
    }

    public void Lower()
    {
    }

    public void Close()
    {
        Debug.Log("Arrived at the new island");
        Destroy(gameObject, CloseTime);
    }
}
