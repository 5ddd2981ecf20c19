using UnityEngine;
using UnityEngine.Events;

namespace PirateKings.Game.AnimationBehaviours
{
    /// <summary>
    /// Sits on a popup's fade-in state and reports when that state is left, that is when the popup
    /// has finished appearing.
    /// </summary>
    public class PopupFadeInBehaviour : StateMachineBehaviour
    {
        public UnityEvent FadeInStateExit = new UnityEvent();

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            FadeInStateExit.Invoke();
        }
    }
}
