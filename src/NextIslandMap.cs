using UnityEngine;

/// <summary>
/// The sea map shown while sailing to the next island: it unfolds, a ship sails across it, and its
/// label shows how much of the next island has loaded.
/// </summary>
public class NextIslandMap : MonoBehaviour
{
    public float FoldingTime = 1f;
    public float ShipAnimationDelay = 0.5f;
    public Animation Ship;
    public string LoadingFormat = "Loading {0}%";

    public string LoadingText { get; private set; }

    private void Awake()
    {
        if (Ship == null)
        {
            Ship = gameObject.AddComponent<Animation>();
        }
    }

    public void Unfold()
    {
        gameObject.SetActive(true);
        Invoke("SailShip", ShipAnimationDelay);
    }

    private void SailShip()
    {
        Ship.Play();
        Debug.Log("The ship sails to the next island");
    }

    public void SetLoadingText(float progress)
    {
        var text = string.Format(LoadingFormat, Mathf.FloorToInt(Mathf.Clamp01(progress) * 100));
        if (text != LoadingText)
        {
            LoadingText = text;
        }
    }
}
