using UnityEngine;

/// <summary>
/// The splash where a cannonball blocked by a shield falls into the sea.
/// </summary>
public class WaterSplash : JellySingleton<WaterSplash, WaterSplash>
{
    public ParticleSystem Splash;

    public void Play(Vector3 position)
    {
        transform.position = position;
        gameObject.SetActive(true);
        if (Splash != null)
        {
            Splash.Play();
        }
    }
}
