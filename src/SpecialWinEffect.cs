using UnityEngine;

/// <summary>
/// A burst shown on the wheel when a special segment (spins, shield, attack, steal) is won:
/// its particles and its animation are restarted.
/// </summary>
public class SpecialWinEffect : MonoBehaviour
{
    public ParticleSystem[] Particles;

    public void PlayEffect()
    {
        gameObject.SetActive(true);
        if (Particles != null)
        {
            foreach (ParticleSystem particles in Particles)
            {
                if (particles != null)
                {
                    particles.Stop();
                    particles.Play();
                }
            }
        }
        Animation animation = GetComponent<Animation>();
        if (animation != null)
        {
            animation.Stop();
            animation.Play();
        }
    }
}
