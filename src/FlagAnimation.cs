/*
 * Holds a dust particle system and starts it when PlayDustAnimation runs.
 */
using UnityEngine;

public class FlagAnimation : MonoBehaviour 
{
    public ParticleSystem Dust;

    void PlayDustAnimation()
    {
        Dust.Play();
    }
}
