/*
 * Plays the foam ripple and bubble particle systems together for a timed window. TimedPlay starts
 * a coroutine that waits the optional delay, plays both systems, waits the duration and then stops
 * both.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;

namespace PirateKings.Inky
{
	public class InkyWaterEffect : MonoBehaviour
	{
		[SerializeField]
		private ParticleSystem _foamRipplesParticleSystem;
		[SerializeField]
		private ParticleSystem _foamBubblesParticleSystem;
		[SerializeField]
		private int _splashParticleAmount = 20;

		public void TimedPlay(float preDelay, float duration)
		{
			StartCoroutine(TimedPlayCoro(preDelay, duration));
		}

		private void Play()
		{
			_foamRipplesParticleSystem.Play();
			_foamBubblesParticleSystem.Play();
		}

		public void Stop()
		{
			_foamRipplesParticleSystem.Stop();
			_foamBubblesParticleSystem.Stop();
		}

		IEnumerator TimedPlayCoro(float preDelay, float duration)
		{
			// With a zero or negative delay, both systems start in the same frame TimedPlay is
			// called.
			if (preDelay > 0)
			{
				yield return new WaitForSeconds(preDelay);
			}
			Play();

			yield return new WaitForSeconds(duration);
			Stop();
		}

	}
}
