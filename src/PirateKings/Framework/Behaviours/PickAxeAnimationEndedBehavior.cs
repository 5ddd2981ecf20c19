namespace PirateKings.Framework.Behaviours
{
    using System;

    using global::MideRel.Extensions;

    using UnityEngine;

    /// <summary>
    ///   The Mecanim State Machine Behaviour Extension is fired after given state animation is entered/exited.
    ///   This class is used to process the PickAxe animation.
    /// </summary>
    public class PickAxeAnimationEndedBehavior : StateMachineBehaviour
    {
        #region Events

        /// <summary>
        ///   PickAxe animation ended event.
        /// </summary>
        public event Action PickAxeAnimationEnded;

        #endregion

        #region Public methods

        /// <summary>
        /// on the Mecanim State Machine just before Exiting one of its states.
        /// </summary>
        /// < param name="animator">Animator</ param >
        /// < param name="stateInfo">Animator state info</ param >
        /// < param name="layerIndex">Animator layer index</ param >
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Lets notify that the animation has been finished.
            PickAxeAnimationEnded.SafeInvoke();
        }

        #endregion
    }
}
