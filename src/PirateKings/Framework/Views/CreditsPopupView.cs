/*
 * A credits popup that shows a version string, fills an input field with a key, and reports itself
 * shown once its fade-in animation state exits. Its close button raises its own CloseClick event,
 * not the base CloseClicked, so subscribers to the base event are not told about this close.
 */
using MideRel.Extensions;
using PirateKings.Game.AnimationBehaviours;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views
{
	public class CreditsPopupView: BasePopupView
	{
		private Animator _animator;

        [SerializeField]
        private Text _gameVersionText;

        [SerializeField]
        private InputField _playerSecretKey;
        public event System.Action CloseClick;
		public event System.Action JaldeLiaLinkClicked;

        protected override void Start()
        {
            base.Start();
            _animator = GetComponent<Animator>();
            // Needs an Animator on this object with a PopupFadeInBehaviour in its controller; the
            // listener makes PopupShow fire when the fade-in ends rather than at Start.
            var animationBehaviours = _animator.GetBehaviour<PopupFadeInBehaviour>();

            animationBehaviours.FadeInStateExit.AddListener(OnDialogFadeInEnded);
        }

        public void SetGameVersion(string version)
        {
            _gameVersionText.text = version;
        }

        public void SetPlayerSecretKey(string secretKey)
        {
            _playerSecretKey.text = secretKey;
        }

        private void OnDialogFadeInEnded()
        {
            ReportPopupShown();
        }

		public void OnCloseClick()
		{
			CloseClick.SafeInvoke();
		}

		public void OnJaldeLiaLinkClick()
		{
			JaldeLiaLinkClicked.SafeInvoke();
		}

        public void OnPlayerSecretKeyClick()
        {

        }
	}
}
