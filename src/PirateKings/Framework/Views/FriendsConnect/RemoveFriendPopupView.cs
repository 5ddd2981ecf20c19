/*
 * Confirmation popup for removing a friend. InitializeView puts the friend's name into a rich-text
 * warning and loads the friend's picture, and the yes and cancel buttons raise events for whoever
 * handles the removal. The picture comes from the in-game avatar when FBID is 0, and from a
 * Facebook image request otherwise.
 */
namespace PirateKings.Framework.Views.FriendsConnect
{
    using System;
    
    using UnityEngine;
    using TMPro;
    using UnityEngine.UI;

    using PirateKings.Utils;
    using global::MideRel.Extensions;


    public class RemoveFriendPopupView : BasePopupView
    {
        /// <summary>
        /// TextMeshPro rich text: the name placed in {0} is drawn in cyan with a named font and
        /// material.
        /// </summary>
        private const string WARNING_TEXT_FORMAT = "Are you sure you want to remove <#00FFFF><font=\"MikadoMedium\" material=\"MikadoMedium - WhiteWithBlackStroke\">{0}</color></font> from your maties list?";

        [SerializeField]
        private Image _profileImage;

        [SerializeField]
        private TextMeshProUGUI _warningTextMeshProUgui;



        public event Action YesButtonClicked;
        public event Action CancelButtonClicked;



        public void InitializeView(MyMatiesViewData viewData)
        {
            _warningTextMeshProUgui.text = string.Format(WARNING_TEXT_FORMAT, viewData.SimplePlayer.Name);
            
            SetProfileImage(viewData);
        }

        
        private void SetProfileImage(MyMatiesViewData friend)
        {
            // Cleared first so the popup does not show a previous friend's picture while the new
            // one loads.
            _profileImage.sprite = null;

            if (friend.SimplePlayer.FBID == 0)
            {
                SetPlayerAvatar(friend.SimplePlayer.PirateAvatar);
            }
            else
            {
                ProfileImageHelper.GetFacebookProfileImage(friend.SimplePlayer.FBID.ToString(), OnFacebookImageReceived);
            }
        }


        private void SetPlayerAvatar(string pirateAvatarId)
        {
            ProfileImageHelper.GetPlayerAvatar(pirateAvatarId, sprite
                =>
            {
                _profileImage.sprite = sprite;
            });
        }


        private void OnFacebookImageReceived(Sprite sprite, string scopeId)
        {
            _profileImage.sprite = sprite;
        }


        public void OnYesButton()
        {
            YesButtonClicked.SafeInvoke();
        }


        public void OnCancelButton()
        {
            CancelButtonClicked.SafeInvoke();
        }
    }
}
