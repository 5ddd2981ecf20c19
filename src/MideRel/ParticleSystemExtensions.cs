using UnityEngine;

namespace MideRel
{
    /// <summary>
    /// Shorthands on particle systems.
    /// </summary>
    public static class ParticleSystemExtensions
    {
        /// <summary>
        /// Plays the system; forwards=false stops it instead.
        /// </summary>
        public static void Play(this ParticleSystem particleSystem, bool forwards)
        {
            if (forwards)
            {
                particleSystem.Play();
            }
            else
            {
                particleSystem.Stop();
            }
        }
    }
}
