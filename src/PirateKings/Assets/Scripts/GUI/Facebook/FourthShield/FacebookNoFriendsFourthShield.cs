/*
 * Shows the invite spin bonus, but on click it only raises InviteButtonClicked, leaving the action
 * to subscribers.
 */
using System;
using MideRel.Extensions;
using TMPro;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.Facebook.FourthShield
{
    public class FacebookNoFriendsFourthShield : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _spinAmount;

        public event Action InviteButtonClicked;

        void Start()
        {
            _spinAmount.text = GameManager.Instance.InviteSpinBonusFormatted;
        }

        public void InviteButtonClick()
        {
            InviteButtonClicked.SafeInvoke();
        }
    }
}
