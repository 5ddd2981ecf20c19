namespace PirateKings.Framework.Behaviours
{
    using System;

    using global::MideRel.Extensions;

    using PirateKings.Framework.DataTypes.Store;

    using UnityEngine;

    /// <summary>
    ///   This class is notified when the corresponding animation is finished.
    /// </summary>
    public class PlayerResourcesStatusBarUpdateAnimationEnded : StateMachineBehaviour
    {
        #region Constants and Fields

        /// <summary>
        ///   Type of gift class variable.
        /// </summary>
        [SerializeField]
        public PlayerResourceType _giftType;

        #endregion

        #region Events

        /// <summary>
        ///   Animation ended.
        /// </summary>
        public event Action<PlayerResourceType> Ended;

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
            // _giftType is set per state in the Animator, so one handler can tell which resource
            // bar finished by the value passed to Ended.
            base.OnStateExit(animator, stateInfo, layerIndex);

            // Lets notify that the animation has been finished.
            Ended.SafeInvoke(_giftType);
        }

        #endregion
    }
}
