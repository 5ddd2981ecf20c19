using System;
using System.Collections;
using UnityEngine;

namespace MideRel
{
    /// <summary>
    /// Plays legacy animation clips as coroutines that end when the clip does.
    /// </summary>
    public static class AnimationUtil
    {
        /// <summary>
        /// Plays the named clip at speed (backwards from its end when reversed), waits for its
        /// length and then calls callback. A missing animation or clip calls back at once.
        /// </summary>
        public static IEnumerator Play(Animation animation, string clipName, bool reversed, float speed, Action callback)
        {
            var state = animation != null ? animation[clipName] : null;
            if (state != null)
            {
                state.speed = reversed ? -speed : speed;
                state.time = reversed ? state.length : 0f;
                animation.Play(clipName);
                if (speed > 0f && state.length > 0f)
                {
                    yield return new WaitForSeconds(state.length / speed);
                }
            }
            if (callback != null)
            {
                callback();
            }
        }
    }
}
