/*
 * Shows the invite spin bonus on Start and opens the friend invite flow, tagged with a source
 * string, from its button.
 */
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.Facebook
{
    public class FacebookNoFriends : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _spinAmount;

        void Start()
        {
            _spinAmount.text = GameManager.Instance.InviteSpinBonusFormatted;
        }

        public void InviteFriends()
        {
            GUIManager.Instance.InviteFriends("nofriends");
        }
    }
}
