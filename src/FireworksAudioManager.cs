using UnityEngine;

/// <summary>
/// The fireworks sound over a finished island: started over it and stopped once the island is left.
/// </summary>
public class FireworksAudioManager : JellySingleton<FireworksAudioManager, FireworksAudioManager>
{
    public bool IsPlaying { get; private set; }

    public void Play(bool fullVolume = true)
    {
        if (!IsPlaying)
        {
            Debug.Log("Fireworks over the finished island");
        }
        IsPlaying = true;
    }

    public void LowerVolume()
    {
    }

    public void Stop()
    {
        IsPlaying = false;
    }
}
