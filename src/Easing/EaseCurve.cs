/*
 * Maps progress through one of several easing formulas after clamping it to [0, 1]. Several
 * EaseType names share a case and give the same curve. Any type without a case is linear and
 * returns t. Helpers wrap System.Math in float, and Pow multiplies in a loop for small whole
 * powers.
 */
using System;

namespace Easing
{
    /// <summary>
    /// The curves of EaseType.
    /// </summary>
    public static class EaseCurve
    {
        /// <summary>
        /// Maps progress t in [0, 1] through the curve; 0 gives 0 and 1 gives 1, and the back and
        /// elastic curves overshoot in between.
        /// </summary>
        public static float Evaluate(EaseType type, float t)
        {
            // Clamped first so every formula gets [0, 1], e.g. 1.2 becomes 1 and -0.3 becomes 0.
            t = t < 0f ? 0f : (t > 1f ? 1f : t);
            switch (type)
            {
                case EaseType.EaseInQuad:
                case EaseType.easeInQuad:
                    return t * t;
                case EaseType.QuadEaseOut:
                case EaseType.easeOutQuad:
                    return 1f - (1f - t) * (1f - t);
                case EaseType.EaseInOutQuad:
                case EaseType.InOutQuad:
                    // Both halves meet at 0.5. For example 0.25 gives 0.125 and 0.75 gives 0.875.
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case EaseType.easeOutCubic:
                    return 1f - Pow(1f - t, 3);
                case EaseType.CubicEaseInOut:
                case EaseType.InOutCubic:
                    // At 0.5 the first half gives 4 × 0.125 = 0.5, matching the second.
                    return t < 0.5f ? 4f * t * t * t : 1f - 4f * Pow(1f - t, 3);
                case EaseType.EaseOutQuart:
                    return 1f - Pow(1f - t, 4);
                case EaseType.Quintic:
                    return 1f - Pow(1f - t, 5);
                case EaseType.EaseOutSine:
                    return Sin(t * PI / 2f);
                case EaseType.EaseInOutSine:
                case EaseType.InOutSin:
                case EaseType.TweenRunningHome:
                    // Gives 0.5 at t = 0.5, rising slowly at both ends.
                    return (1f - Cos(t * PI)) / 2f;
                case EaseType.EaseOutExpo:
                case EaseType.ExpoEaseOut:
                case EaseType.easeOutExpo:
                    // Forced to exactly 1 at the end, since 1 − 2^−10 alone is about 0.999.
                    return t >= 1f ? 1f : 1f - Pow2(2f, -10f * t);
                case EaseType.CircEaseIn:
                    return 1f - Sqrt(1f - t * t);
                case EaseType.OutCirc:
                    return Sqrt(1f - (1f - t) * (1f - t));
                case EaseType.easeInOutCirc:
                    // Both halves give 0.5 at t = 0.5: the first gives (1 − √0) / 2 and the second
                    // gives (√0 + 1) / 2.
                    return t < 0.5f
                        ? (1f - Sqrt(1f - 4f * t * t)) / 2f
                        : (Sqrt(1f - Pow(-2f * t + 2f, 2)) + 1f) / 2f;
                case EaseType.EaseOutBack:
                case EaseType.OutBack:
                case EaseType.BackEaseOut:
                    // At t = 0 this gives 1 − 2.70158 + 1.70158 = 0, and at t = 1 it gives 1. In
                    // between it rises above 1 before settling.
                    const float overshoot = 1.70158f;
                    return 1f + (overshoot + 1f) * Pow(t - 1f, 3) + overshoot * Pow(t - 1f, 2);
                case EaseType.EaseOutElastic:
                case EaseType.ElasticEaseOut:
                    // The endpoints are returned directly, where the formula would give only
                    // approximately 0 and 1.
                    return t <= 0f || t >= 1f ? t : Pow2(2f, -10f * t) * Sin((t * 10f - 0.75f) * (2f * PI / 3f)) + 1f;
                case EaseType.EaseInOutElastic:
                    if (t <= 0f || t >= 1f)
                    {
                        return t;
                    }
                    const float period = 2f * PI / 4.5f;
                    return t < 0.5f
                        ? -(Pow2(2f, 20f * t - 10f) * Sin((20f * t - 11.125f) * period)) / 2f
                        : Pow2(2f, -20f * t + 10f) * Sin((20f * t - 11.125f) * period) / 2f + 1f;
                case EaseType.EaseOutBounce:
                    return Bounce(t);
                default:
                    return t;
            }
        }

        private const float PI = (float)Math.PI;

        private static float Sin(float value)
        {
            return (float)Math.Sin(value);
        }

        private static float Cos(float value)
        {
            return (float)Math.Cos(value);
        }

        private static float Sqrt(float value)
        {
            // Negative inputs from float rounding become 0 instead of NaN.
            return (float)Math.Sqrt(Math.Max(0f, value));
        }

        private static float Pow2(float value, float power)
        {
            return (float)Math.Pow(value, power);
        }

        /// <summary>
        /// A power of 0 or less returns 1, as the loop never runs.
        /// </summary>
        private static float Pow(float value, int power)
        {
            float result = 1f;
            for (int i = 0; i < power; i++)
            {
                result *= value;
            }
            return result;
        }

        /// <summary>
        /// Four parabolic arcs, each lower than the last. The first reaches 1 at t = 1/2.75 ≈
        /// 0.364, and the last ends at exactly 1 when t = 1.
        /// </summary>
        private static float Bounce(float t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (t < 1f / d)
            {
                return n * t * t;
            }
            if (t < 2f / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }
            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
