/*
 * Base view for a panel whose two alternative contents, left and right, are picked from a top wood
 * bar. Awake builds the two bar buttons from the subclass's texts, with the left one pressed.
 * SetContent creates the chosen side's prefab on first use, parents and activates it, and makes
 * its Animator the current one. ShowContent and HideContent drive that current Animator, so
 * SetContent must be called before either of them. Both coroutines fire a trigger and wait one
 * frame before reading the clip length to wait for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Assets.Framework.Views.Abstract
{
    public abstract class AbstractWoodBarDoableView : View, ITopWoodBarContent
    {
        private const string CONTENT_OPEN_STATE_NAME = "ContentOpen";
        private const string CONTENT_CLOSE_STATE_NAME = "ContentClose";
        [SerializeField]
        private Sprite _woodBarTopIcon;

        [SerializeField]
        private GameObject _leftPrefab;

        [SerializeField]
        private GameObject _rightPrefab;

        private Animator _leftContentAnimator;
        private Animator _rightContentAnimator;
        private Animator _contentAnimator;

        [NotNull]
        public Sprite TopWoodBarIcon { get { return _woodBarTopIcon; } }

        [NotNull]
        public List<TopWoodBarButtonData> Buttons { get; private set; }

        [NotNull]
        public abstract string LeftButtonText { get; }

        [NotNull]
        public abstract string RightButtonText { get; }

        /// <summary>
        /// The abstract button texts are read once here, so later changes to LeftButtonText or
        /// RightButtonText do not reach Buttons.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Buttons = new List<TopWoodBarButtonData>
            {
                new TopWoodBarButtonData()
                {
                    IsPressed = true,
                    Text = LeftButtonText,
                },
                new TopWoodBarButtonData()
                {
                    IsPressed = false,
                    Text = RightButtonText,
                }
            };
        }

        public IEnumerator ShowContent()
        {
            gameObject.SetActive(true);
            _contentAnimator.SetTrigger(CONTENT_OPEN_STATE_NAME);
            // Waiting one frame lets the Animator act on the trigger, so the state info read next
            // can describe the opening state rather than the previous one.
            yield return null;
            var clipLength = _contentAnimator.GetCurrentAnimatorStateInfo(0).length;
            //wait for animation end
            yield return new WaitForSeconds(clipLength);
        }

        public IEnumerator HideContent(bool stayActive = false)
        {
            _contentAnimator.SetTrigger(CONTENT_CLOSE_STATE_NAME);
            yield return null;
            var clipLength = _contentAnimator.GetCurrentAnimatorStateInfo(0).length;
            //wait for animation end
            yield return new WaitForSeconds(clipLength);
            // After closing, the current content object is turned off unless stayActive is true;
            // the view's own GameObject is left as it is.
            _contentAnimator.gameObject.SetActive(stayActive);
        }


        /// <summary>
        /// A null cached Animator means the side has not been created yet. Enum values other than
        /// Left and Right throw ArgumentOutOfRangeException.
        /// </summary>
        public void SetContent(WoodBarDoableViewType contentType)
        {
            Animator content;
            switch (contentType)
            {
                case WoodBarDoableViewType.Left:
                    content = _leftContentAnimator;
                    break;
                case WoodBarDoableViewType.Right:
                    content = _rightContentAnimator;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("contentType", contentType, null);
            }

            if (content == null)
            {
                content = SetContentAnimator(contentType);
                // Passing false keeps the prefab's local position, rotation and scale relative to
                // this view instead of preserving its world placement.
                content.transform.SetParent(transform, false);
            }
            // Only the chosen content is activated here; the previously current content is not
            // switched off by this method.
            content.gameObject.SetActive(true);
            _contentAnimator = content;
        }
        /// <summary>
        /// Instantiates the side's prefab and caches its Animator in that side's field, so later
        /// SetContent calls reuse the same instance.
        /// </summary>
        private Animator SetContentAnimator(WoodBarDoableViewType contentType)
        {
            switch (contentType)
            {
                case WoodBarDoableViewType.Left:
                    _leftContentAnimator = Instantiate(_leftPrefab).GetComponent<Animator>();
                    return _leftContentAnimator;
                case WoodBarDoableViewType.Right:
                    _rightContentAnimator = Instantiate(_rightPrefab).GetComponent<Animator>();
                    return _rightContentAnimator;
                default:
                    throw new ArgumentOutOfRangeException("contentType", contentType, null);
            }
        }
    }
}
