using System;
using System.Collections;
using UnityEngine;

namespace MideRel.Extensions
{
    /// <summary>
    /// Delayed calls on a behaviour, run by its coroutines (so they stop with it).
    /// </summary>
    public static class MonoBehaviourExtensions
    {
        public static Coroutine Invoke(this MonoBehaviour behaviour, Action action, float delaySeconds)
        {
            return behaviour.StartCoroutine(InvokeAfter(action, delaySeconds));
        }

        private static IEnumerator InvokeAfter(Action action, float delaySeconds)
        {
            yield return new WaitForSeconds(delaySeconds);
            action.SafeInvoke();
        }
    }
}
