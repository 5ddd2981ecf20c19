namespace PirateKings.Framework.Behaviours
{
    using System;

    using global::MideRel.Extensions;

    using UnityEngine;

    /// <summary>
    ///   This class is notified when the corresponding animation is finished.
    /// </summary>
    public class BuyFasterMinersButtonHideEnd : StateMachineBehaviour
    {
        #region Events

        /// <summary>
        ///   Button name is hidden now.
        /// </summary>
        public event Action ButtonIsHidden;

        #endregion

        #region Public methods

        /// <summary>
        /// on the Mecanim State Machine just before Exiting one of its states.
        /// </summary>
        /// < param name="animator">Animator</ param >
        /// < param name="stateInfo">Animator state info</ param >
        /// < param name="layerIndex">Anim layer index</ param >
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The event is raised after the base call, so a handler sees the state already exited;
            // a null event is tolerated by SafeInvoke.
            base.OnStateExit(animator, stateInfo, layerIndex);

            // Lets notify that the animation has been finished.
            ButtonIsHidden.SafeInvoke();
        }

        #endregion
    }
}
