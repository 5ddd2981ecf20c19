using UnityEngine;

namespace PirateKings.GUI.MainMenu.MyPirates
{
    /// <summary>
    /// A pointing hand under the buy-chest button of the avatars page, shown while the player owns
    /// few avatars; it goes away when the button is pressed.
    /// </summary>
    public class FirstTimeAvatarTutorial : MonoBehaviour
    {
        [SerializeField]
        private Transform _pointer;

        private UnityEngine.UI.Button.ButtonClickedEvent _buttonClicked;

        public void StartFirstAvatarTutorial(Vector3 position, UnityEngine.UI.Button.ButtonClickedEvent buttonClicked)
        {
            var pointer = _pointer != null ? _pointer : transform;
            pointer.position = position;
            _buttonClicked = buttonClicked;
            if (_buttonClicked != null)
            {
                _buttonClicked.AddListener(OnButtonClicked);
            }
            gameObject.SetActive(true);
            Debugger.Log("Tutorial: tap the chest to get a new pirate!");
        }

        private void OnButtonClicked()
        {
            Destroy(gameObject);
        }

        protected void OnDestroy()
        {
            if (_buttonClicked != null)
            {
                _buttonClicked.RemoveListener(OnButtonClicked);
                _buttonClicked = null;
            }
        }
    }
}
