/*
 * Shows one full-screen background at a time, each driven by an Animator with FadeIn and FadeOut
 * states, except the transparent one, which is just switched on and off. SetBackground is the
 * entry coroutine: it waits for any running transition, hides the current background, shows the
 * requested one and only then records it as current. Clicks on a background are passed on with the
 * recorded type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel;
using UnityEngine;
using MideRel.Extensions;

namespace PirateKings.GUI.Darkbackground
{
    public class UguiDarkBackgrounds : JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>
    {
        private const string FADE_IN_ANIM_NAME = "FadeIn";
        private const string FADE_OUT_ANIM_NAME = "FadeOut";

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

        /// <summary>
        /// Filled in Start, so SetBackground depends on Start having run. There is no entry for
        /// None, which the hide and show coroutines skip.
        /// </summary>
        private IDictionary<BackgroundType, Animator> _backgrounds;
        /// <summary>
        /// Serialises SetBackground calls, so a second call yields each frame until the first
        /// finishes.
        /// </summary>
        private bool _isInTransition;

        BackgroundType _currBackgroundType = BackgroundType.None;

        public event Action OnBackgroundClickedEvent;

        public event Action<BackgroundType> BackgroundClicked;

        protected void Start()
        {
            _backgrounds = new Dictionary<BackgroundType, Animator>()
            {
                {BackgroundType.AutoSpinBackground, _autoSpinVignette.GetComponent<Animator>()},
                {BackgroundType.PopupBackground, _popupBackground.GetComponent<Animator>()},
                {BackgroundType.Black, _blackBackground.GetComponent<Animator>()},
                {BackgroundType.HalfBlack, _halfBlackBackground.GetComponent<Animator>()},
                {BackgroundType.Transparent, _transparentBackground.GetComponent<Animator>()},
                {BackgroundType.PromoPopupBackground, _promoPopupBackground.GetComponent<Animator>()},
            };
        }

        public IEnumerator SetBackground(BackgroundType backgroundType, bool isWaitForHide = false)
        {
            while (_isInTransition)
            {
                yield return null;
            }

            // Asking for the current type, including None when nothing shows, does nothing.
            if (backgroundType == _currBackgroundType)
                yield break;

            _isInTransition = true;

            //Background hide
            if (backgroundType == BackgroundType.None)
            {
                //Stop any previous hides.
                StopAllCoroutines();
                // StopAllCoroutines halts every coroutine on this component, such as a hide still
                // running unawaited from an isWaitForHide switch, before the current background
                // fades out.
                yield return StartCoroutine(HideBackground(_currBackgroundType));
            }
            else
            {
                // With isWaitForHide, the old background's fade-out is started without waiting and
                // runs alongside the new fade-in; otherwise the old background fades out fully
                // first.
                if (isWaitForHide)
                {
                    StartCoroutine(HideBackground(_currBackgroundType));
                    yield return StartCoroutine(ShowBackground(backgroundType));
                }
                else
                {
                    yield return StartCoroutine(HideBackground(_currBackgroundType));
                    yield return StartCoroutine(ShowBackground(backgroundType));
                }
            }

            // The type is recorded only after the animations finish, so clicks during a transition
            // report the previous type.
            _currBackgroundType = backgroundType;

            _isInTransition = false;
        }

        IEnumerator HideBackground(BackgroundType type)
        {
            //Fade out
            if (type != BackgroundType.None)
            {
                // Transparent has no fade-out and is just switched off.
                if (type != BackgroundType.Transparent)
                {
                    yield return StartCoroutine(PlayBackgroundAnim(type, FADE_OUT_ANIM_NAME));
                }

                var anim = _backgrounds[type];
                anim.gameObject.SetActive(false);
            }
        }

        IEnumerator ShowBackground(BackgroundType bgType)
        {
            switch (bgType)
            {
                case BackgroundType.None:
                    break;
                case BackgroundType.Transparent:
                    var anim = _backgrounds[bgType];
                    anim.gameObject.SetActive(true);
                    break;
                default:
                    yield return StartCoroutine(PlayBackgroundAnim(bgType, FADE_IN_ANIM_NAME));
                    break;
            }
        }

        IEnumerator PlayBackgroundAnim(BackgroundType backgroundType, string animStateName, Action fadeInEndcallback = null)
        {
            // The object is activated first so its Animator can play.
            Animator backgroundAnimator = _backgrounds[backgroundType];
            backgroundAnimator.gameObject.SetActive(true);

            backgroundAnimator.Play(animStateName);
            //Fix for when the coroutine is called on the same frame as the animation state changes; it causes the time to be returned as normalized time (0 -> 1) instead of seconds.
            yield return null;

            AnimatorStateInfo animationState = backgroundAnimator.GetCurrentAnimatorStateInfo(0);
            // The frame already waited is subtracted from the layer 0 clip length, so a 0.5 s clip
            // with a 0.016 s frame waits 0.484 s more.
            float animationTime = animationState.length - Time.deltaTime;
            yield return new WaitForSeconds(animationTime);

            //Invoke method.
            fadeInEndcallback.SafeInvoke();
        }

        public override void Init()
        {
        }

        /// <summary>
        /// Raises both click events; BackgroundClicked also receives the currently recorded type.
        /// </summary>
        public void OnBackgroundClicked()
        {
            OnBackgroundClickedEvent.SafeInvoke();
            BackgroundClicked.SafeInvoke(_currBackgroundType);
        }

        public enum BackgroundType
        {
            None = 0,
            AutoSpinBackground = 1,
            PopupBackground = 2,
            Black = 3,
            HalfBlack = 4,
            Transparent = 5,
            PromoPopupBackground = 6,
        }
    }
}
