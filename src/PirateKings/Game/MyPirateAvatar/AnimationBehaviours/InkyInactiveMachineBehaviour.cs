using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.AnimationBehaviours
{
    /// <summary>
    /// Reports to the animations event bus that inky became inactive when this animator state is entered.
    /// </summary>
    public class InkyInactiveMachineBehaviour : StateMachineBehaviour
    {
        /// <summary>
        /// Unity calls this once on each entry into the state, so a state that loops back into
        /// itself reports again on every re-entry.
        /// </summary>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            global::MideRel.JellyServiceLocator.AnimationsEventBus.ReportInkyInactive();
        }
    }
}
