/*
 * Controls a ripple particle system on the same object, reacting to camera transitions and avatar
 * changes. Start caches the ParticleSystem and its emission module, subscribes to the events and
 * switches the ripples on. Three transitions (island to wheel, wheel to island, slot machine to
 * wheel) stop emission and clear existing particles, and every transition end switches emission
 * back on. Turning on starts a short coroutine that runs at a high rate for 0.25 seconds and then
 * drops to the default rate.
 */
using MideRel;
using MideRel.Utils.JBMonoHelper;
using UnityEngine;

public class PlayerPirateCharcterBucketRipples : MonoBehaviour
{
    private const float EMISSION_RATE_DEFAULT = 0.25f;
    private const float EMISSION_RATE_ON_TRANSITION = 5f;
    private const float START_LIFE_TIME_DEFAULT = 5f;
    private const float START_LIFE_TIME_ON_TRANSITION = 10f;
    private const float CHANGE_EMISSION_ON_TRANSITION_DELY = 0.25f;

    private ParticleSystem _ripples;
    /// <summary>
    /// EmissionModule is a struct that writes straight through to the particle system, so the
    /// cached copy stays valid for later changes.
    /// </summary>
    private ParticleSystem.EmissionModule _ripplesEmissionModule;

    protected void Start()
    {
        _ripples = GetComponent<ParticleSystem>();
        _ripplesEmissionModule = _ripples.emission;

        SubscribeOnMainCameraEvents();
        TurnOnRipples();
    }

    private void SubscribeOnMainCameraEvents()
    {
        JellyServiceLocator.GameplayEventBus.CameraTransitionStart -= OnCameraTransitionStart;
        JellyServiceLocator.GameplayEventBus.CameraTransitionStart += OnCameraTransitionStart;

        JellyServiceLocator.GameplayEventBus.CameraTransitionEnd -= OnCameraTransitionEnd;
        JellyServiceLocator.GameplayEventBus.CameraTransitionEnd += OnCameraTransitionEnd;

        JellyServiceLocator.GameplayEventBus.CurrentPlayerAvatarBeginChange -= CurrentPlayerAvatarBeginChange;
        JellyServiceLocator.GameplayEventBus.CurrentPlayerAvatarBeginChange += CurrentPlayerAvatarBeginChange;
    }

    /// <summary>
    /// A transition from SlotMachine to MyIslandView matches none of the three pairs, so the
    /// ripples keep running during it.
    /// </summary>
    private void OnCameraTransitionStart(TransitionManager.TransitionState @from,
        TransitionManager.TransitionState to)
    {
        var goToWheelTransition = @from.Equals(TransitionManager.TransitionState.MyIslandView) &&
                                  to.Equals(TransitionManager.TransitionState.Wheel);

        var goToIslandTransition = @from.Equals(TransitionManager.TransitionState.Wheel) &&
                                   to.Equals(TransitionManager.TransitionState.MyIslandView);

        var goToWheelFromDailyBonus = @from.Equals(TransitionManager.TransitionState.SlotMachine) &&
                                   to.Equals(TransitionManager.TransitionState.Wheel);

        if (!goToWheelTransition &&
            !goToIslandTransition &&
            !goToWheelFromDailyBonus)
        {
            return;
        }

        TurnOffRipples();
    }

    private void OnCameraTransitionEnd(TransitionManager.TransitionState endState)
    {
        TurnOnRipples();
    }

    /// <summary>
    /// Turning off and then on clears existing particles and restarts the high-rate burst.
    /// </summary>
    private void CurrentPlayerAvatarBeginChange()
    {
        TurnOffRipples();
        TurnOnRipples();
    }

    private void TurnOffRipples()
    {
        _ripplesEmissionModule.enabled = false;

        if (_ripples == null)
        {
            return;
        }

        _ripples.Clear();
    }

    private void TurnOnRipples()
    {
        // An inactive object gets no ripples. The coroutine is started through HelperGameObject,
        // not through this component.
        if (!gameObject.activeSelf)
        {
            return;
        }

        _ripplesEmissionModule.enabled = true;
        HelperGameObject.StartCoroutine(ChangeEmissionOnDelay(CHANGE_EMISSION_ON_TRANSITION_DELY));
    }

    private System.Collections.IEnumerator ChangeEmissionOnDelay(float delay)
    {
        SetEmissionRate(EMISSION_RATE_ON_TRANSITION);
        _ripples.startLifetime = START_LIFE_TIME_DEFAULT;

        yield return new WaitForSeconds(delay);

        SetEmissionRate(EMISSION_RATE_DEFAULT);
        _ripples.startLifetime = START_LIFE_TIME_ON_TRANSITION;
    }

    private void SetEmissionRate(float emissionRate)
    {
        // The rate is a struct, so it is copied, changed and assigned back. Changing the copy
        // alone would not reach the particle system.
        var rate = _ripplesEmissionModule.rate;
        rate.constantMax = emissionRate;
        _ripplesEmissionModule.rate = rate;
    }

    protected void OnDestroy()
    {
        JellyServiceLocator.GameplayEventBus.CameraTransitionStart -= OnCameraTransitionStart;
        JellyServiceLocator.GameplayEventBus.CameraTransitionEnd -= OnCameraTransitionEnd;
        JellyServiceLocator.GameplayEventBus.CurrentPlayerAvatarBeginChange -= CurrentPlayerAvatarBeginChange;
    }
}
