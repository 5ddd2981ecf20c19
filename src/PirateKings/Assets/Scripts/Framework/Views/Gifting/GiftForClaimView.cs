/*
 * Row of the gift claim list. SetGiftData stores the gift, fills the sender and content texts and
 * applies its claimed state. The claim button calls OnClaimButton, which raises ClaimClicked for a
 * listener to act on. SetClaimInProgress only disables the button, while SetClaimed sets both the
 * button and the claimed mark.
 */
using System;
using System.Text;
using MideRel;
using MideRel.Extensions;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Assets.Scripts.Framework.Views.Gifting
{
    /// <summary>
    /// One received gift in the claim list: who sent it, what it holds and a claim button.
    /// </summary>
    public class GiftForClaimView : View
    {
        [SerializeField]
        private TextMeshProUGUI _senderText;
        [SerializeField]
        private TextMeshProUGUI _contentText;
        [SerializeField]
        private UnityEngine.UI.Button _claimButton;
        [SerializeField]
        private GameObject _claimedObject;

        public event Action ClaimClicked;

        public GiftData GiftData { get; private set; }

        public void SetGiftData(GiftData giftData)
        {
            GiftData = giftData;
            _senderText.text = GetSenderName(giftData);
            _contentText.text = GetContentText(giftData);
            SetClaimed(giftData.IsClaimed);
            Debugger.Log(string.Format("[Gifts] Gift from {0}: {1}", _senderText.text, _contentText.text));
        }

        public void SetClaimed(bool claimed)
        {
            _claimButton.interactable = !claimed;
            _claimedObject.SetActive(claimed);
        }

        public void SetClaimInProgress()
        {
            _claimButton.interactable = false;
        }

        public void OnClaimButton()
        {
            ClaimClicked.SafeInvoke();
        }

        private static string GetSenderName(GiftData giftData)
        {
            // Only a gift whose source is Player and that has a From entry gets a player name. Any
            // other source, or a player gift without From, is credited to "The pirates".
            if (giftData.Source != GiftData.SourceType.Player || giftData.From == null)
            {
                return "The pirates";
            }
            var friend = JellyServiceLocator.FriendsManager.GetFriendBySecretKey(giftData.From.PlayerId);
            // A sender that is not found among friends by PlayerId shows the raw PlayerId instead.
            return friend != null ? friend.Name : giftData.From.PlayerId;
        }

        private static string GetContentText(GiftData giftData)
        {
            var sb = new StringBuilder();
            if (giftData.Valuables != null)
            {
                foreach (var valuable in giftData.Valuables)
                {
                    // Entries are joined with ", " and amounts are formatted with N0, so valuables
                    // of 1500 and 3 read "1,500 X, 3 Y", where X and Y are the valuables' names,
                    // under an English culture. A null Valuables gives empty text.
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(valuable.Amount.ToString("N0")).Append(' ').Append(valuable.Valuable);
                }
            }
            return sb.ToString();
        }
    }
}
