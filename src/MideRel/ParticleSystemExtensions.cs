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

        /// <summary>
        /// Replaces the live particles with the whole array.
        /// </summary>
        public static void SetParticles(this ParticleSystem particleSystem, ParticleSystem.Particle[] particles)
        {
            particleSystem.SetParticles(particles, particles == null ? 0 : particles.Length);
        }
    }
}
