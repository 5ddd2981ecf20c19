/*
 * Animates the pirate button's shader for auto-spin. It steps through HSV and bloom settings,
 * holding each color, blending to the next and firing particle pulses, then blends back to a base
 * setting on stop. All timing uses ConditionedWait, a per-frame wait that ends early when its
 * callback returns false. The callbacks check IsEffectInProgress, so clearing that flag cuts
 * holds, blends and pulse delays short. A forced blend ignores the flag, and the stop transition
 * uses one. The file also holds the value types for the settings and a fader that toggles sparks.
 */
using System;
using System.Collections;
using PirateKings.Utils;
using UnityEngine;

namespace PirateKings.Game.Wheel.AutoSpin
{
    [Serializable]
    public struct HSVColor
    {
        public float h;
        public float s;
        public float v;

        public HSVColor(float h, float s, float v)
        {
            this.h = h;
            this.s = s;
            this.v = v;
        }

        /// <summary>
        /// Packs the channels into x, y and z, with w fixed at zero.
        /// </summary>
        public Vector4 ToVector4()
        {
            return new Vector4(h, s, v, 0.0f);
        }

        /// <summary>
        /// Blends each channel on its own. Mathf.Lerp clamps t to 0..1, so a t past 1 lands on the
        /// target.
        /// </summary>
        public static HSVColor Lerp(HSVColor source, HSVColor target, float t)
        {
            var h = Mathf.Lerp(source.h, target.h, t);
            var s = Mathf.Lerp(source.s, target.s, t);
            var v = Mathf.Lerp(source.v, target.v, t);
            return new HSVColor(h, s, v);
        }
    }

    public class PirateButtonAutoSpinEffect : MonoBehaviour
    {
        [SerializeField] private PirateButtonShaderSetting _baseShaderSetting;
        [SerializeField] private PirateButtonShaderSetting[] _animationShaderSteps;

        [SerializeField] private PirateButtonHSV _pirateButtonHsv;
        [SerializeField] private ParticleSystem _pulseParticleSystem;
        [SerializeField] private int _pulseCountPerColor = 2;

        [SerializeField] private float _pulseDelay = 0.65f;
        [SerializeField] private float _stayInColorDurationPercentage = 0.5f;
        [SerializeField] private float _colorSwitchDurationPercentage = 0.5f;

        [SerializeField] private float _defaultStopColorSwitchDuration = 0.15f;

        public bool IsEffectInProgress { get; private set; }

        public Coroutine StartEffect()
        {
            // One second per step, so four steps run four seconds.
            var effectDurationSeconds = _animationShaderSteps.Length;
            return StartEffect(effectDurationSeconds);
        }

        public Coroutine StopEffect()
        {
            return StopEffect(_defaultStopColorSwitchDuration);
        }

        public Coroutine StartEffect(float effectDuration)
        {
            // With 4 steps over 2 seconds, each interval is 0.5 s. With both percentages at 0.5,
            // each step holds 0.25 s and blends 0.25 s.
            var intervalDuration = effectDuration / _animationShaderSteps.Length;
            var stayDurationSeconds = _stayInColorDurationPercentage * intervalDuration;
            var switchDurationSeconds = _colorSwitchDurationPercentage * intervalDuration;
            return StartCoroutine(StartEffectCoroutine(stayDurationSeconds, switchDurationSeconds));
        }

        public Coroutine StopEffect(float switchBackDuration)
        {
            return StartCoroutine(StopEffectCoroutine(switchBackDuration));
        }

        private Coroutine PlayPulseEffect()
        {
            return StartCoroutine(PlayPulseEffectCoroutine());
        }

        /// <summary>
        /// Started without being awaited, so pulses overlap the color blend of the same step.
        /// </summary>
        private IEnumerator PlayPulseEffectCoroutine()
        {
            for (var i = 0; i < _pulseCountPerColor; i++)
            {
                _pulseParticleSystem.Emit(1);
                yield return ConditionedWait(_pulseDelay, (elapsed) => { return IsEffectInProgress; });
            }
        }

        private IEnumerator StartEffectCoroutine(float stayInColorDuration, float colorSwitchDuration)
        {
            // The flag is cleared, and one frame passes before it is set. Any conditioned wait
            // from an earlier run that checks it while it is false stops.
            IsEffectInProgress = false;
            yield return null;

            IsEffectInProgress = true;
            for (var index = 0; index < _animationShaderSteps.Length; index++)
            {
                var targetShaderSetting = _animationShaderSteps[index];

                yield return ConditionedWait(stayInColorDuration, (elapsed) => { return IsEffectInProgress; });

                // The blend starts before the pulses and is awaited after them, so both run in the
                // same frames. If the flag was cleared during the hold, the blend ends on its
                // first check and no pulses start.
                var colorCoro = SwitchToShaderSetting(targetShaderSetting, colorSwitchDuration, false);
                if (IsEffectInProgress)
                {
                    PlayPulseEffect();
                }

                yield return colorCoro;
            }

            IsEffectInProgress = false;
        }

        private IEnumerator StopEffectCoroutine(float colorSwitchDuration)
        {
            IsEffectInProgress = false;
            yield return null;
            // Forced, so the blend back to base runs even though the flag was just cleared.
            yield return SwitchToShaderSetting(_baseShaderSetting, colorSwitchDuration, true);
        }

        private Coroutine SwitchToShaderSetting(PirateButtonShaderSetting targetSetting, float duration, bool force)
        {
            return StartCoroutine(SwitchToShaderSettingCoroutine(targetSetting, duration, force));
        }

        private IEnumerator SwitchToShaderSettingCoroutine(PirateButtonShaderSetting targetSetting, float duration,
            bool force)
        {
            // The blend starts from whatever the button shows now, which may be partway through
            // another blend.
            var startSetting = _pirateButtonHsv.GetShaderSetting();
            yield return ConditionedWait(duration,
                (elapsed) => { return SwitchToHsvCondition(startSetting, targetSetting, elapsed / duration, force); });
        }

        /// <summary>
        /// Returning false ends the surrounding ConditionedWait, so an unforced blend freezes where
        /// it is once the flag goes false.
        /// </summary>
        private bool SwitchToHsvCondition(PirateButtonShaderSetting source, PirateButtonShaderSetting target, float t,
            bool force)
        {
            if (!IsEffectInProgress && !force)
            {
                return false;
            }

            var setting = PirateButtonShaderSetting.Lerp(source, target, t);
            _pirateButtonHsv.SetShaderSetting(setting);

            return true;
        }

        private Coroutine ConditionedWait(float duration, Func<float, bool> evaluate = null)
        {
            return StartCoroutine(ConditionedWaitCoro(duration, evaluate));
        }

        /// <summary>
        /// Uses scaled Time.time. The callback runs before each yield, and the exit test runs after
        /// it. For a 0.5 s wait with a frame at 0.52 s, the callback gets t = 1.04, one more frame
        /// passes, and the loop exits.
        /// </summary>
        private IEnumerator ConditionedWaitCoro(float duration, Func<float, bool> evaluate)
        {
            var elapsed = 0f;
            var startTime = Time.time;
            do
            {
                elapsed = Time.time - startTime;

                if (evaluate != null && !evaluate.Invoke(elapsed))
                {
                    yield break;
                }

                yield return null;
            } while (elapsed < duration);
        }
    }

    [Serializable]
    public struct PirateButtonShaderSetting
    {
        public HSVColor hsvColor;
        public float bloom;

        /// <summary>
        /// Blends color and bloom with the same t.
        /// </summary>
        public static PirateButtonShaderSetting Lerp(PirateButtonShaderSetting source, PirateButtonShaderSetting target,
            float t)
        {
            return new PirateButtonShaderSetting
            {
                hsvColor = HSVColor.Lerp(source.hsvColor, target.hsvColor, t),
                bloom = Mathf.Lerp(source.bloom, target.bloom, t),
            };
        }
    }
    
    /// <summary>
    /// Fader that starts the sparks particle system on fade in and stops it on fade out, each after
    /// the base behavior runs.
    /// </summary>
    public class WagonEffectContainer : SimpleRendererFader
    {
        [SerializeField] private ParticleSystem _sparksParticleSystem;

        protected override void OnFadeIn()
        {
            base.OnFadeIn();
            _sparksParticleSystem.Play();
        }

        protected override void OnFadeOut()
        {
            base.OnFadeOut();
            _sparksParticleSystem.Stop();
        }
    }
}
