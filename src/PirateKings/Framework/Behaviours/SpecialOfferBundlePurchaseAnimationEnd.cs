namespace PirateKings.Framework.Behaviours
{
    using System;

    using global::MideRel.Extensions;

    using UnityEngine;

    /// <summary>
    ///   This class is notified when the corresponding animation is finished.
    /// </summary>
    public class SpecialOfferBundlePurchaseAnimationEnd : StateMachineBehaviour
    {
        #region Events

        /// <summary>
        ///   Animation ended.
        /// </summary>
        public event Action End;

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
            // The base call runs first and End is raised afterwards; SafeInvoke tolerates having
            // no subscribers.
            base.OnStateExit(animator, stateInfo, layerIndex);

            // Lets notify that the animation has been finished.
            End.SafeInvoke();
        }

        #endregion
    }
}
