using UnityEngine;

/// <summary>
/// The fireworks sound over a finished island: played loud in the island view, quieter elsewhere,
/// lowered while the finish banner is hidden and stopped once the island is left.
/// </summary>
public class FireworksAudioManager : JellySingleton<FireworksAudioManager, FireworksAudioManager>
{
    public float FullVolume = 1f;
    public float LowVolume = 0.3f;

    public bool IsPlaying { get; private set; }
    public float Volume { get; private set; }

    public void Play(bool fullVolume = true)
    {
        Volume = fullVolume ? FullVolume : LowVolume;
        if (!IsPlaying)
        {
            Debug.Log("Fireworks over the finished island");
        }
        IsPlaying = true;
    }

    public void LowerVolume()
    {
        Volume = LowVolume;
    }

    public void Stop()
    {
        IsPlaying = false;
        Volume = 0f;
    }
}
