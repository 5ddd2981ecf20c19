using MideRel;
using UnityEngine;

/// <summary>
/// The shield-won animation on the wheel; also played when a chest or a gift grants a shield.
/// </summary>
public class ShieldAnimation : WheelAnimation
{
    /// <summary>
    /// A shield came from a wooden chest or a gift: the animation plays and the shield count shown
    /// is updated from the server's latest player state.
    /// </summary>
    public void OnRecivedFromWoodenChest()
    {
        // The animation is hidden between plays; a coroutine starts only on an active object.
        gameObject.SetActive(true);
        StartCoroutine(Play());
        int shields = JellyServiceLocator.CkmClient.LatestPlayerImage.Shields;
        GameManager.Instance.Shields = shields;
        GUIManager.Instance.UpdateShields(shields);
    }
}
