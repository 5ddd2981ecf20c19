namespace PirateKings.Framework.Behaviours
{
    using System;

    using global::MideRel.Extensions;

    using UnityEngine;
    using UnityEngine.Experimental.Director;

    /// <summary>
    /// State that is checked if animation is finished.
    /// </summary>
    public class TextMessageFadeInEnd : StateMachineBehaviour
    {
        #region Events

        /// <summary>
        ///   Animation fade in ended.
        /// </summary>
        public event Action FadeInEnded;

        #endregion

        #region Public methods

        /// <summary>
        /// on the Mecanim State Machine just before Exiting one of its states.
        /// </summary>
        /// < param name="animator">Animator</ param >
        /// < param name="stateInfo">Animator state info</ param >
        /// < param name="layerIndex">Animator layer index</ param >
        /// < param name="controller">Animator group controller</ param >
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller)
        {
            // This overload takes the controller playable; Unity calls it on state exit alongside
            // the plain overload, and FadeInEnded is raised after the base call.
            base.OnStateExit(animator, stateInfo, layerIndex, controller);

            // Lets notify that the animation has been finished.
            FadeInEnded.SafeInvoke();
        }

        #endregion
    }
}
