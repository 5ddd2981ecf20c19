/*
 * Controls a promotional nav button that slides in and out through an Animator bool and carries a
 * sprite, a position and one of two countdown displays. Show and Hide require a sprite, and they
 * switch the button's interactable flag together with the animation. SetInteractable is a separate
 * gate that toggles whether the image receives raycasts. InitializeTimer and
 * InitializeSpecialOfferTimer each turn on their own timer object and turn off the other one.
 */
using System;
using MideRel.Extensions;
using PirateKings.GUI;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Assets.Scripts.Framework.Views.NavButtons
{
    public class PromotionalNavButtonView : View
    {
        private const string IS_VISIBLE_ANIMATION_PARAM_NAME = "IsVisible";

        [SerializeField]
        private ShopTimer _buttonTimer;
        [SerializeField]
        private StopWatchCustomFormat _timer;
        [SerializeField]
        private Image _buttonImage;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private RectTransform _rectTransform;
        [SerializeField]
        private UnityEngine.UI.Button _promoIconButton;

        /// <summary>
        /// Starts true, so the first Show after a sprite is assigned goes ahead; only Show reads
        /// this flag.
        /// </summary>
        private bool _isHidden = true;

        public event Action ButtonClicked;

        public void DestroySelf()
        {
            Destroy(this.gameObject);
        }

        public void SetImage(Sprite sprite)
        {
            _buttonImage.sprite = sprite;
        }

        public void Show()
        {
            // Without a sprite Show does nothing, so SetImage has to be called first.
            if (!_isHidden || _buttonImage.sprite == null)
            {
                return;
            }

            _animator.SetBool(IS_VISIBLE_ANIMATION_PARAM_NAME, true);
            _isHidden = false;
            EnableButton();
        }

        public void Hide()
        {
            // Hide checks the image object's activeSelf instead of _isHidden, so a second Hide on
            // a visible image sets the bool to false again rather than returning.
            if (!this._buttonImage.gameObject.activeSelf || _buttonImage.sprite == null)
            {
                return;
            }

            _animator.SetBool(IS_VISIBLE_ANIMATION_PARAM_NAME, false);
            _isHidden = true;
            DisableButton();
        }

        public void DisableButton()
        {
            _promoIconButton.interactable = false;
        }

        public void EnableButton()
        {
            _promoIconButton.interactable = true;
        }

        public void InitializeTimer(int remainingTimeInSeconds)
        {
            // If no ShopTimer is assigned, nothing changes here, including the special-offer
            // timer.
            if (_buttonTimer == null)
            {
                return;
            }

            _buttonTimer.gameObject.SetActive(true);
            _buttonTimer.Initialize(remainingTimeInSeconds, true);
            _buttonTimer.Show();
            _timer.gameObject.SetActive(false);
        }

        public void InitializeSpecialOfferTimer(int remainingSeconds)
        {
            _timer.gameObject.SetActive(true);
            // A positive count starts the countdown; zero or a negative count stops the timer but
            // leaves its object shown.
            if (remainingSeconds > 0)
            {
                _timer.StartTimer(remainingSeconds);
            }
            else
            {
                _timer.Stop();
            }

            if (_buttonTimer != null)
            {
                _buttonTimer.gameObject.SetActive(false);
            }
        }

        public void TurnOff()
        {
            // Disables the Animator before the object is deactivated.
            _animator.enabled = false;
            gameObject.SetActive(false);
        }

        public void ButtonClickedHandler()
        {
            ButtonClicked.SafeInvoke();
        }

        public void SetPosition(Vector2 position)
        {
            _rectTransform.anchoredPosition = position;
        }

        public void SetInteractable(bool isInteractable)
        {
            _buttonImage.raycastTarget = isInteractable;
        }
    }
}
