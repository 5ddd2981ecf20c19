/*
 * Switches between Animator-driven uGUI backgrounds, keeping at most one of them current in
 * _currBackgroundType. SetBackground handles one request at a time through _isInTransition: it
 * waits for any running transition, ignores a request for the type already shown, hides the
 * current background and then shows the new one. Requesting None hides the current background and
 * moves this object to the first sibling position. Transparent is switched on and off without
 * animation; every other type plays the FadeIn or FadeOut state. Clicks are reported through two
 * events, one without arguments and one carrying the current type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.GUI.Darkbackground
{
    public class StrangeUguiDarkBackgrounds : MonoBehaviour
    {
        public enum BackgroundType
        {
            None,
            AutoSpinBackground,
            PopupBackground,
            Black,
            HalfBlack,
            Transparent,
            PromoPopupBackground
        }

        /// <summary>
        /// These state names must exist in every background Animator except the transparent one.
        /// </summary>
        private const string FADE_IN_ANIM_NAME = "FadeIn";
        private const string FADE_OUT_ANIM_NAME = "FadeOut";

        #region EditorProps
        [SerializeField]
        private GameObject _autoSpinVignette;
        [SerializeField]
        private GameObject _blackBackground;
        [SerializeField]
        private GameObject _halfBlackBackground;
        [SerializeField]
        private GameObject _popupBackground;
        [SerializeField]
        private GameObject _transparentBackground;
        [SerializeField]
        private GameObject _promoPopupBackground;
        #endregion

        /// <summary>
        /// None has no entry; HideBackground and ShowBackground return for None before looking it
        /// up.
        /// </summary>
        private IDictionary<BackgroundType, Animator> _backgrounds;

        /// <summary>
        /// Starts as None, so the first SetBackground call has nothing to hide.
        /// </summary>
        private BackgroundType _currBackgroundType;
        private bool _isInTransition;
        /// <summary>
        /// True only while a None request is hiding, so HideBackground moves this object back to
        /// the first sibling.
        /// </summary>
        private bool _isHidingToNone;

        #region Public Events

        public event Action OnBackgroundClickedEvent;
        #endregion

        #region Events

        public event Action<BackgroundType> BackgroundClicked;
        #endregion

        #region Unity Methods

        protected void Start()
        {
            _backgrounds = new Dictionary<BackgroundType, Animator>
            {
                { BackgroundType.AutoSpinBackground, _autoSpinVignette.GetComponent<Animator>() },
                { BackgroundType.PopupBackground, _popupBackground.GetComponent<Animator>() },
                { BackgroundType.Black, _blackBackground.GetComponent<Animator>() },
                { BackgroundType.HalfBlack, _halfBlackBackground.GetComponent<Animator>() },
                { BackgroundType.Transparent, _transparentBackground.GetComponent<Animator>() },
                { BackgroundType.PromoPopupBackground, _promoPopupBackground.GetComponent<Animator>() }
            };
        }
        #endregion

        #region Public Methods  

        /// <summary>
        /// With uGUI, later siblings draw on top, so by default this object is moved to the end to
        /// appear above its siblings; this runs even when the request is later ignored.
        /// </summary>
        public IEnumerator SetBackground(BackgroundType backgroundType, bool isWaitForHide = false, bool resetBackgroundOrder = false)
        {
            if (resetBackgroundOrder)
            {
                transform.SetAsFirstSibling();
            }
            else
            {
            transform.SetAsLastSibling();
            }

            // if another transition is performed, wait until the current one is finished.
            while (_isInTransition)
            {
                yield return null;
            }

            // do nothing if the requested non-None already exists.
            if (backgroundType == _currBackgroundType)
            {
                yield break;
            }

            _isInTransition = true;

            // if BackgroundType.None is requested,
            // just hide the current background and we're done.
            if (backgroundType == BackgroundType.None)
            {
                // Stops coroutines started on this component, such as a HideBackground still
                // running from an earlier switch that did not wait for it.
                StopAllCoroutines();
                _isHidingToNone = true;
                yield return StartCoroutine(HideBackground(_currBackgroundType));
                _isHidingToNone = false;

                _currBackgroundType = BackgroundType.None;
                _isInTransition = false;
                yield break;
            }

            // hide the currently shown the background. 
            // if isWaitForHide is set to true, show the new background while the current one is fading out.
            if (isWaitForHide)
            {
                StartCoroutine(HideBackground(_currBackgroundType));
            }
            else
            {
            yield return StartCoroutine(HideBackground(_currBackgroundType));
            }

            // show the new background.
            yield return StartCoroutine(ShowBackground(backgroundType));

            // Updated only after the new background has faded in, so clicks during a transition
            // report the previous type.
            _currBackgroundType = backgroundType;
            _isInTransition = false;
        }
        #endregion

        #region Utility Methods

        private IEnumerator HideBackground(BackgroundType type)
        {
            if (type == BackgroundType.None)
            {
                yield break;
            }

            // Transparent has no fade-out clip and is simply deactivated.
            if (type != BackgroundType.Transparent)
            {
                yield return StartCoroutine(PlayBackgroundAnim(type, FADE_OUT_ANIM_NAME));
            }

            var backgroundAnimator = _backgrounds[type];
            backgroundAnimator.gameObject.SetActive(false);
            // Runs only when None was requested, so a switch keeps the order SetBackground set.
            if (_isHidingToNone)
            {
                transform.SetAsFirstSibling();
            }
        }

        private IEnumerator ShowBackground(BackgroundType bgType)
        {
            switch (bgType)
            {
                case BackgroundType.None:
                    // May show no background, without animation.
                    yield break;

                case BackgroundType.Transparent:
                    var backgroundAnimator = _backgrounds[bgType];
                    backgroundAnimator.gameObject.SetActive(true);
                    yield break;

                default:
                    yield return StartCoroutine(PlayBackgroundAnim(bgType, FADE_IN_ANIM_NAME));
                    yield break;
            }
        }

        private IEnumerator PlayBackgroundAnim(BackgroundType backgroundType, string animStateName, Action fadeInEndcallback = null)
        {
            var backgroundAnimator = _backgrounds[backgroundType];
            backgroundAnimator.gameObject.SetActive(true);
            backgroundAnimator.Play(animStateName);
            // Waits one frame so the Animator has entered the requested state before its length is
            // read.
            yield return null;
            var animationState = backgroundAnimator.GetCurrentAnimatorStateInfo(0);
            // Only layer 0 is read; a 0.5 second clip at a deltaTime of 0.02 gives a further wait
            // of 0.48 seconds, because one frame has already passed.
            var animationTime = animationState.length - Time.deltaTime;
            yield return new WaitForSeconds(animationTime);
            fadeInEndcallback.SafeInvoke();
        }

        /// <summary>
        /// Raises both events; the typed event receives the current type, which is None when
        /// nothing is shown.
        /// </summary>
        public void OnBackgroundClicked()
        {
            OnBackgroundClickedEvent.SafeInvoke();
            BackgroundClicked.SafeInvoke(_currBackgroundType);
        }
        #endregion
    }
}
