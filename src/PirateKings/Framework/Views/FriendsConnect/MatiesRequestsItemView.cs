/*
 * Renders one pending friend request row in a virtualised list and lets the player accept or
 * decline it. Refresh stores the data through the base class, then shows the normal or disabled
 * panel for the request's state, fills both sets of texts and starts loading a profile image. Each
 * text and image is written twice, once to the normal panel and once to the disabled panel, so
 * either panel can be shown without another refresh. The aye and nay buttons change the state on
 * the shared data object, redraw the row and then report the data to the event bus.
 */
namespace PirateKings.Framework.Views.FriendsConnect
{
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;

    using PirateKings.Assets.Scripts.GUI.VirtualItemList;
    using PirateKings.Utils;

    using global::MideRel;


    public class MatiesRequestsItemView : VirtualListItemView<MatiesRequestViewData>
    {
        [SerializeField]
        private Image _profileImage;
        [SerializeField]
        private Image _disabledProfileImage;
        [SerializeField]
        private TextMeshProUGUI _playerNameText;
        [SerializeField]
        private TextMeshProUGUI _disabledPlayerNameText;
        [SerializeField]
        private TextMeshProUGUI _starsAmoutText;
        [SerializeField]
        private TextMeshProUGUI _disabledStarsAmoutText;
        [SerializeField]
        private TextMeshProUGUI _islandNameText;
        [SerializeField]
        private TextMeshProUGUI _disabledIslandNameText;
        [SerializeField]
        private GameObject _newLabelObject;
        [SerializeField]
        private GameObject _normalState;
        [SerializeField]
        private GameObject _disabledState;
        [SerializeField]
        private GameObject _confirmedImage;
        [SerializeField]
        private GameObject _declinedImage;



        /// <summary>
        /// Base runs first so Data already points at the new item when the helpers read it.
        /// </summary>
        public override void Refresh(MatiesRequestViewData data)
        {
            base.Refresh(data);

            SetViewData();
        }


        private void SetViewData()
        {
            ActivateVisualObjectsByState();
            SetTexts();
            SetProfileImage(Data);
        }


        /// <summary>
        /// Enabled shows the new label only for new requests. Confirmed and Declined hide it, show
        /// the disabled panel and switch on exactly one of the two result images. Enabled leaves
        /// those two images as they were.
        /// </summary>
        private void ActivateVisualObjectsByState()
        {
            switch (Data.CurrentState)
            {
                case MatiesRequestViewData.State.Enabled:
                    _newLabelObject.SetActive(Data.FriendRequest.IsNew);
                    _normalState.SetActive(true);
                    _disabledState.SetActive(false);
                    break;
                case MatiesRequestViewData.State.Confirmed:
                    _newLabelObject.SetActive(false);
                    _normalState.SetActive(false);
                    _disabledState.SetActive(true);
                    _confirmedImage.SetActive(true);
                    _declinedImage.SetActive(false);
                    break;
                case MatiesRequestViewData.State.Declined:
                    _newLabelObject.SetActive(false);
                    _normalState.SetActive(false);
                    _disabledState.SetActive(true);
                    _confirmedImage.SetActive(false);
                    _declinedImage.SetActive(true);
                    break;
            }
        }


        private void SetTexts()
        {
            _playerNameText.text = Data.FriendRequest.Friend.Name;
            _disabledPlayerNameText.text = Data.FriendRequest.Friend.Name;
            // N0 gives a grouped whole number, e.g. 12345 shows as 12,345 under an English
            // culture.
            _starsAmoutText.text = Data.FriendRequest.Friend.RankPoints.ToString("N0");
            _disabledStarsAmoutText.text = Data.FriendRequest.Friend.RankPoints.ToString("N0");

            _islandNameText.text = JellyServiceLocator.ResourceManager.GetIslandName(Data.FriendRequest.Friend.IslandLevel);
            _disabledIslandNameText.text = JellyServiceLocator.ResourceManager.GetIslandName(Data.FriendRequest.Friend.IslandLevel);
        }


        private void SetProfileImage(MatiesRequestViewData data)
        {
            // Both sprites are cleared before the load starts, so a row now showing another
            // request does not keep the previous player's picture while it waits, or when no image
            // comes back.
            _profileImage.sprite = null;
            _disabledProfileImage.sprite = null;
            
            // An FBID of 0 takes the in-game avatar path. Any other value asks for the Facebook
            // image keyed by the id's decimal string, and the callback compares against that same
            // string.
            if (data.FriendRequest.Friend.FBID == 0)
            {
                SetPlayerAvatar(data.FriendRequest.Friend.PirateAvatar);
            }
            else
            {
                ProfileImageHelper.GetFacebookProfileImage(data.FriendRequest.Friend.FBID.ToString(), OnFacebookImageReceived);
            }
        }


        private void SetPlayerAvatar(string pirateAvatarId)
        {
            ProfileImageHelper.GetPlayerAvatar(pirateAvatarId, sprite
                =>
            {
                _profileImage.sprite = sprite;
                _disabledProfileImage.sprite = sprite;
            });
        }


        /// <summary>
        /// A reply whose scope id no longer matches this row's request is ignored, since the row
        /// may already be reused for another request.
        /// </summary>
        private void OnFacebookImageReceived(Sprite sprite, string scopeId)
        {
            if (scopeId != Data.FriendRequest.Friend.FBID.ToString())
            {
                return;
            }
            _profileImage.sprite = sprite;
            _disabledProfileImage.sprite = sprite;
        }


        public void OnNayButton()
        {
            // The state is set before Refresh so the redraw shows the declined panel, and the bus
            // then receives data already marked Declined.
            Data.CurrentState = MatiesRequestViewData.State.Declined;
            Refresh(Data);

            JellyServiceLocator.FriendsConnectorEventBus.ReportRequestNayButtonClicked(Data);
        }


        public void OnAyeButton()
        {
            // Same order as the nay button: mark Confirmed, redraw, then report.
            Data.CurrentState = MatiesRequestViewData.State.Confirmed;
            Refresh(Data);

            JellyServiceLocator.FriendsConnectorEventBus.ReportRequestAyeButtonClicked(Data);
        }
    }
}
