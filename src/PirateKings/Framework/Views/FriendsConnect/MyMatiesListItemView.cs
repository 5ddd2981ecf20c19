/*
 * Renders one friend in the my-maties virtual list: name, grouped rank points, island name from
 * the resource manager, and a profile picture. The picture comes from the in-game avatar when the
 * friend's FBID is 0 and from a Facebook image request otherwise. A Facebook reply is used only if
 * it matches the friend the row shows at that moment. The delete button passes the row's data to
 * the event bus.
 */
namespace PirateKings.Framework.Views.FriendsConnect
{
    using PirateKings.Assets.Scripts.GUI.VirtualItemList;
    using PirateKings.Utils;

    using UnityEngine;
    using TMPro;

    using global::MideRel;
    
    
    

    public class MyMatiesListItemView : VirtualListItemView<MyMatiesViewData>
    {
        [SerializeField]
        private UnityEngine.UI.Image _profileImage;

        [SerializeField]
        private TextMeshProUGUI _playerNameText;
        [SerializeField]
        private TextMeshProUGUI _starsAmoutText;
        [SerializeField]
        private TextMeshProUGUI _islandNameText;



        /// <summary>
        /// Base runs first so Data holds the new friend before SetViewData reads it.
        /// </summary>
        public override void Refresh(MyMatiesViewData data)
        {
            base.Refresh(data);

            SetViewData();
        }


        private void SetViewData()
        {
            _playerNameText.text   = Data.SimplePlayer.Name;
            _starsAmoutText.text   = Data.SimplePlayer.RankPoints.ToString("N0");
            _islandNameText.text = JellyServiceLocator.ResourceManager.GetIslandName(Data.SimplePlayer.IslandLevel);
            
            
            SetProfileImage(Data);
        }


        public void OnDeleteBtn()
        {
            // Only reports the click with the row's data; the row itself is not changed here.
            JellyServiceLocator.FriendsConnectorEventBus.ReportMyMatiesListItemDeleteClicked(Data);
        }


        private void SetProfileImage(MyMatiesViewData friend)
        {
            // Cleared first so a reused row does not keep the previous friend's picture while the
            // new one loads.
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


        /// <summary>
        /// Replies whose scope id does not match the friend currently shown by this row are ignored.
        /// </summary>
        private void OnFacebookImageReceived(Sprite sprite, string scopeId)
        {
            if (Data == null || scopeId != Data.SimplePlayer.FBID.ToString())
            {
                return;
            }

            _profileImage.sprite = sprite;
        }
    }
}
