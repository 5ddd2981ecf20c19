/*
 * Plays the coin payout for a slot win. PlayWinAnimation shows the coin piles, starts the
 * cash-flow sound and plays the named Animation clip. OnPlayCoinParticles bursts coins, runs the
 * coin flow, then starts a ValueToTween on this object and finally refreshes the displayed cash.
 * Each tween step scales and shifts the piles, and the tween's completion puts them back at their
 * recorded positions and hides them.
 */
using System.Collections;
using UnityEngine;
using I2.Loc;

[RequireComponent(typeof(ValueToTween))]
public class SlotMachineAnimations : MonoBehaviour
{
    public ParticleSystem CoinFlowParticles;
    public ParticleSystem CoinParticles;
    public CoinStacks CoinStack;
    public GameObject[] CoinPiles;
    Vector3[] _originalPilePositions;
    public string WinAnimationName = "Win";
    private ParticleSystem.Particle[] newAr = new ParticleSystem.Particle[50];

    void Start()
    {
        var valueTween = GetComponent<ValueToTween>();
        valueTween.OnValueChanged += OnValueChanged;
        valueTween.OnTweenComplete += OnTweenComplete;

        // World positions are recorded once here. ResetCoinPiles depends on CoinPiles keeping the
        // same order and length afterward.
        _originalPilePositions = new Vector3[CoinPiles.Length];
        for (int i = 0; i < CoinPiles.Length; i++)
        {
            _originalPilePositions[i] = CoinPiles[i].transform.position;
        }
    }

    void ResetCoinPiles()
    {
        for (int i = 0; i < CoinPiles.Length; i++)
        {
            var coinPile = CoinPiles[i];
            coinPile.transform.position = _originalPilePositions[i];
            coinPile.transform.localScale = Vector3.one;
            coinPile.SetActive(false);
        }
    }

    void OnTweenComplete()
    {
        ResetCoinPiles();
    }

    void OnValueChanged(float currentValue)
    {
        foreach (var coinPile in CoinPiles)
        {
            // The shift is applied on every tween callback, so the total drift depends on how many
            // steps the tween takes. ResetCoinPiles undoes it.
            coinPile.transform.SetPositionY(coinPile.transform.position.y - 0.0026f);
            coinPile.transform.SetPositionZ(coinPile.transform.position.z - 0.0026f);
            coinPile.transform.localScale = Vector3.one * currentValue;
        }
    }

    void PlayCoinDropFX()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyCoinsDrop);
    }

    IEnumerator OnPlayCoinParticles()
    {
        CoinParticles.Play();

        yield return new WaitForSeconds(0.5f);
        CoinParticles.Stop();

        yield return new WaitForSeconds(0.4f);

        StartCoroutine(PlayCoinCollectAnimation(1.2f));

        // This tween drives OnValueChanged and OnTweenComplete, which were wired up in Start.
        FloatJellyTween.Play<ValueToTween>(gameObject, 1, 0.9f, 1f, Easing.EaseType.EaseOutBounce, 0f);

        yield return new WaitForSeconds(1);

        // The cash shown is taken from the latest player image once the piles have had a second to
        // animate.
        var ckm = MideRel.JellyServiceLocator.CkmClient;
        GUIManager.Instance.UpdateCash(ckm.LatestPlayerImage.Cash);
    }

    IEnumerator PlayCoinCollectAnimation(float length)
    {
        CoinFlowParticles.Play();

        yield return new WaitForSeconds(length);

        CoinFlowParticles.Stop();
    }

    // Called by the machine when the result is returned
    public void PlayWinAnimation(int prize)
    {
        foreach (var coinPile in CoinPiles)
        {
            coinPile.SetActive(true);
        }

        // Start playing the flowing of the coins
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyCashFlow);

        GetComponent<Animation>().Play(WinAnimationName);
    }
}
