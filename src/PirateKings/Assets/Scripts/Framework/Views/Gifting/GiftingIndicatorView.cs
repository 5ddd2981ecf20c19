/*
 * View of the gifts icon. SetNewGiftsNotification fires one of two animator triggers, NewGifts or
 * NoNewGifts, which must be defined on the animator to have any effect. The icon's click handler
 * raises Clicked through SafeInvoke.
 */
using System;
using MideRel.Extensions;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Views.Gifting
{
    /// <summary>
    /// The gifts navigation icon: animates while new gifts wait and reports clicks.
    /// </summary>
    public class GiftingIndicatorView : View
    {
        private const string NEW_GIFTS = "NewGifts";
        private const string NO_NEW_GIFTS = "NoNewGifts";

        [SerializeField]
        private Animator _indicatorAnimator;

        public event Action Clicked;

        public void SetNewGiftsNotification(bool hasNewGifts)
        {
            _indicatorAnimator.SetTrigger(hasNewGifts ? NEW_GIFTS : NO_NEW_GIFTS);
        }

        public void HandleIndicatorClicked()
        {
            Clicked.SafeInvoke();
        }
    }
}
