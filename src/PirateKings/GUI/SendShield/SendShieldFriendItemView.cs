/*
 * Shows one friend as a row of the shield-gift list: avatar, name, and a selected or unselected
 * look. Refresh rebinds a row to a new friend, moving the Selected and Deselected handlers from
 * the previous friend to the new one, then applies the current selection, image and name. A click
 * asks the friend to select itself, and the look then changes through the Selected event. Handlers
 * check that the friend is still the one bound, because a row can be rebound while events or image
 * loads are pending.
 */
using PirateKings.Assets.Scripts.GUI.VirtualItemList;
using PirateKings.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.SendShield
{
    public class SendShieldFriendItemView : VirtualListItemView<ShieldGiftFriend>
    {
        private const string PLAY_BUMP_ANIMATION_TRIGGER = "play_bump_animation";
        private const string PLAY_STARS_EFFECT_ANIMATION_TRIGGER = "play_stars_effect";

        [SerializeField] private Image _friendProfileRawImage;
        [SerializeField] private Color _unselectedColor;
        [SerializeField] private Color _selectedColor;
        [SerializeField] private Image _itemBackgroundImage;
        [SerializeField] private Text _friendNameText;
        [SerializeField] private GameObject _inactiveShieldObject;
        [SerializeField] private GameObject _activeShieldObject;
        [SerializeField] private ParticleSystem _friendSelectedParticles;
        [SerializeField] private Animator _shieldShakeAnimator;
        [SerializeField] private Animator _starsEffectAnimator;


        public override void Refresh(ShieldGiftFriend data)
        {
            // Rebinding the same friend is skipped, so its image is not fetched again.
            if (Data == data)
            {
                return;
            }
            
            // Runs before base.Refresh so it acts on the friend bound until now.
            UnsubscribeFromPreviousData();
            
            base.Refresh(data);

            SubscribeToFriendEvents(data);
            
            SetListItemState(data);
        }

        private void SetProfileImage(ShieldGiftFriend friend)
        {
            // Cleared first so the previous friend's picture does not stay while the new one
            // loads.
            _friendProfileRawImage.sprite = null;
            // A friend without a Facebook id (FBID null) gets a pirate avatar instead.
            if (friend.FBID == null)
            {
                SetPlayerAvatar(friend.PirateAvaterId);
            }
            else
            {
                ProfileImageHelper.GetFacebookProfileImage(friend.FBID, OnFacebookImageReceived);
            }
        }

        private void SetPlayerAvatar(string pirateAvatarId)
        {
            ProfileImageHelper.GetPlayerAvatar(pirateAvatarId, sprite => _friendProfileRawImage.sprite = sprite);
        }

        private void OnFacebookImageReceived(Sprite sprite, string scopeId)
        {
            // A late reply for a friend this row no longer shows is ignored.
            if (Data == null || scopeId != Data.FBID)
            {
                return;
            }

            _friendProfileRawImage.sprite = sprite;
        }

        private void UnsubscribeFromPreviousData()
        {
            if (Data != null)
            {
                Data.Selected -= MarkSelected;
                Data.Deselected -= MarkUnselected;
            }
        }

        private void SubscribeToFriendEvents(ShieldGiftFriend friend)
        {
            // Removing before adding keeps a single subscription per handler if the same friend is
            // bound again.
            friend.Selected -= MarkSelected;
            friend.Selected += MarkSelected;

            friend.Deselected -= MarkUnselected;
            friend.Deselected += MarkUnselected;
        }

        private void SetListItemState(ShieldGiftFriend friend)
        {
            if (friend.IsSelected)
            {
                MarkSelected(friend);
            }
            else
            {
                MarkUnselected(friend);
            }
            
            SetProfileImage(friend);
            _friendNameText.text = Localization.FixRightToLeft(friend.FriendName);
        }

        public void OnItemClicked()
        {
            // TrySelect returns false for a friend who is already selected, so the bump and stars
            // animations play only on a new selection. The colours and shields change through the
            // Selected event.
            var isSelected = Data.TrySelect();
            if (isSelected)
            {
                _shieldShakeAnimator.SetTrigger(PLAY_BUMP_ANIMATION_TRIGGER);
                _starsEffectAnimator.SetTrigger(PLAY_STARS_EFFECT_ANIMATION_TRIGGER);
            }
        }

        private void MarkSelected(ShieldGiftFriend friend)
        {
            // Ignores events from a friend this row no longer shows.
            if (Data != friend)
            {
                return;
            }
            _itemBackgroundImage.color = _selectedColor;
            _inactiveShieldObject.SetActive(false);
            _activeShieldObject.SetActive(true);
        }
        
        private void MarkUnselected(ShieldGiftFriend friend)
        {
            if (Data != friend)
            {
                return;
            }
            _itemBackgroundImage.color = _unselectedColor;
            _inactiveShieldObject.SetActive(true);
            _activeShieldObject.SetActive(false);
        }
    }
}
