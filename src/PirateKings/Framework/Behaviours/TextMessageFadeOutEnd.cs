namespace PirateKings.Framework.Behaviours
{
    using System;

    using global::MideRel.Extensions;

    using UnityEngine;
    using UnityEngine.Experimental.Director;

    /// <summary>
    /// State that is checked if animation is finished.
    /// </summary>
    public class TextMessageFadeOutEnd : StateMachineBehaviour
    {
        #region Events

        /// <summary>
        ///   Animation fade out ended.
        /// </summary>
        public event Action FadeOutEnded;

        #endregion

        #region Public methods

        /// <summary>
        /// on the Mecanim State Machine just before Exiting one of its states.
        /// </summary>
        /// < param name="animator">Animator</ param >
        /// < param name="stateInfo">Animator state info</ param >
        /// < param name="layerIndex">Animator layer index</ param >
        /// < param name="controller">Animator group controller</ param >
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex,
            AnimatorControllerPlayable controller)
        {
            // Same pattern as the fade-in behaviour: base call first, then FadeOutEnded, which
            // SafeInvoke skips when nobody subscribed.
            base.OnStateExit(animator, stateInfo, layerIndex, controller);

            // Lets notify that the animation has been finished.
            FadeOutEnded.SafeInvoke();
        }

        #endregion
    }
}
