/*
 * Holds the two starter-avatar choices. A caller assigns an avatar id and a bucket sprite to each
 * side, then listens to LeftPirateButtonClick and RightPirateButtonClick, which carry the id of
 * the pressed side. Selection frames change only on request, so the caller decides which side is
 * selected and must unselect the other side itself.
 */
using System;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.Popups.FirstAvatarPopup
{
    /// <summary>
    /// The two starter-avatar buttons of the enter-name popup: each shows its avatar in a bucket,
    /// reports its avatar id when pressed, and shows a selection frame.
    /// </summary>
    public class FirstAvatarButtonController : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Button _leftButton;
        [SerializeField]
        private UnityEngine.UI.Button _rightButton;
        [SerializeField]
        private Image _leftImage;
        [SerializeField]
        private Image _rightImage;
        [SerializeField]
        private GameObject _leftSelectedFrame;
        [SerializeField]
        private GameObject _rightSelectedFrame;

        /// <summary>
        /// Null until the matching Setup call; a press before that reports null.
        /// </summary>
        private string _leftAvatarId;
        private string _rightAvatarId;

        public event Action<string> LeftPirateButtonClick;
        public event Action<string> RightPirateButtonClick;

        protected void Awake()
        {
            // Unassigned buttons get no listener; the public click handlers can still be wired
            // from the scene.
            if (_leftButton != null)
            {
                _leftButton.onClick.AddListener(OnLeftButtonClick);
            }
            if (_rightButton != null)
            {
                _rightButton.onClick.AddListener(OnRightButtonClick);
            }
        }

        public void SetupLeftButton(string avatarId, Sprite pirateInBucket)
        {
            // A null sprite clears the image.
            _leftAvatarId = avatarId;
            SetSprite(_leftImage, pirateInBucket);
        }

        public void SetupRightButton(string avatarId, Sprite pirateInBucket)
        {
            _rightAvatarId = avatarId;
            SetSprite(_rightImage, pirateInBucket);
        }

        /// <summary>
        /// Applies to both buttons together; the selection frames are unaffected.
        /// </summary>
        public void SetInteractable(bool isInteractable)
        {
            if (_leftButton != null)
            {
                _leftButton.interactable = isInteractable;
            }
            if (_rightButton != null)
            {
                _rightButton.interactable = isInteractable;
            }
        }

        public void SelectLeftButton()
        {
            // Selecting one side leaves the other frame as it is; call UnselectRightButton as well
            // to keep a single selection.
            SetSelected(_leftSelectedFrame, _leftAvatarId, true);
        }

        public void UnselectLeftButton()
        {
            SetSelected(_leftSelectedFrame, _leftAvatarId, false);
        }

        public void SelectRightButton()
        {
            SetSelected(_rightSelectedFrame, _rightAvatarId, true);
        }

        public void UnselectRightButton()
        {
            SetSelected(_rightSelectedFrame, _rightAvatarId, false);
        }

        /// <summary>
        /// Also wired from the scene: the left avatar was pressed.
        /// </summary>
        public void OnLeftButtonClick()
        {
            LeftPirateButtonClick.SafeInvoke(_leftAvatarId);
        }

        public void OnRightButtonClick()
        {
            RightPirateButtonClick.SafeInvoke(_rightAvatarId);
        }

        private static void SetSprite(Image image, Sprite sprite)
        {
            if (image != null)
            {
                image.sprite = sprite;
            }
        }

        /// <summary>
        /// Still logs on selection when the frame is missing; unselecting logs nothing.
        /// </summary>
        private static void SetSelected(GameObject frame, string avatarId, bool isSelected)
        {
            if (frame != null)
            {
                frame.SetActive(isSelected);
            }
            if (isSelected)
            {
                Debugger.Log("Starter pirate selected: " + avatarId);
            }
        }
    }
}
