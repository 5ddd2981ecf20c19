namespace PirateKings.Framework.Behaviours
{
    using System;

    using global::MideRel.Extensions;

    using UnityEngine;

    /// <summary>
    ///   The Mecanim State Machine Behaviour Extension is fired after given state animation is entered/exited.
    ///   This class is used to disable claim bar when given animation ended.
    /// </summary>
    public class ClaimBarHiddenBehaviour : StateMachineBehaviour
    {
        #region Events

        /// <summary>
        ///   State had been started.
        /// </summary>
        public event Action StateEntered;

        /// <summary>
        ///   State had been ended.
        /// </summary>
        public event Action StateExited;

        #endregion

        #region Public methods

        /// <summary>
        /// on the Mecanim State Machine just before Enterning one of its states.
        /// </summary>
        /// < param name="animator">Animator</ param >
        /// < param name="stateInfo">Animator state info</ param >
        /// < param name="layerIndex">Animator layer index</ param >
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Raised on every entry into the state this behaviour is attached to; with no
            // subscribers SafeInvoke does nothing.
            StateEntered.SafeInvoke();
        }

        /// <summary>
        /// on the Mecanim State Machine just before Exiting one of its states.
        /// </summary>
        /// < param name="animator">Animator</ param >
        /// < param name="stateInfo">Animator state info</ param >
        /// < param name="layerIndex">Animator layer index</ param >
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Raised on every exit, so a looping or re-entered state fires this once per pass;
            // subscribers that disable the claim bar should tolerate repeats.
            StateExited.SafeInvoke();
        }

        #endregion
    }
}
