/*
 * Plays two confetti particle systems from a singleton. The falling burst starts through a
 * coroutine that can loop it and plays the confetti sound 1.5 seconds later. The diagonal burst
 * comes back as a delayed coroutine.
 */
using System.Collections;
using UnityEngine;

public class ConfettiEffect : JellySingleton<ConfettiEffect, ConfettiEffect> 
{
    public ParticleSystem FallingConfetti;
    public ParticleSystem DiagonalConfetti;

	public override void Init()
	{
	}

    public void PlayEffect(bool isLooped = false) {
        StartCoroutine(PlayFallingEffect(isLooped));
    }

    /// <summary>
    /// Only returned, so it runs only when a caller passes it to StartCoroutine.
    /// </summary>
    public IEnumerator PlayDiagonalEffect(float delay) {
        yield return new WaitForSeconds(delay);
        DiagonalConfetti.Play(true);
    }

    private IEnumerator PlayFallingEffect(bool isLooped) {
        FallingConfetti.loop = isLooped;
        FallingConfetti.Play(true);
        yield return new WaitForSeconds(1.5f);
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.Confetti);
    }

    public void Stop() {
        FallingConfetti.loop = false;
        FallingConfetti.Stop(true);
    }
}
