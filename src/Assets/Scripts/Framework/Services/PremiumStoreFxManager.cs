/*
 * Plays the premium store's purchase effects by firing a "Play" trigger on an animator set in the
 * inspector, then waiting a fixed number of seconds, since clip length is never measured. The cash
 * and spin effects are coroutines the caller yields on. The special-offer chest starts its own
 * coroutine and logs each bundle item. After the wait it reports its end on the animations event
 * bus and then calls the caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel;
using PirateKings.Framework.DataTypes.Store;
using PirateKings.FX;
using UnityEngine;

namespace Assets.Scripts.Framework.Services
{
    /// <summary>
    /// Plays the purchase effects of the premium store on the scene's animators and waits out their
    /// length; the special-offer chest reports its end on the animations event bus.
    /// </summary>
    public class PremiumStoreFxManager : MonoBehaviour, IPremiumStoreFxManager
    {
        private const string PLAY_TRIGGER = "Play";

        [SerializeField] private Animator _cashAnimator = null;
        [SerializeField] private Animator _spinsAnimator = null;
        [SerializeField] private Animator _specialOfferChestAnimator = null;
        /// <summary>
        /// One wait for every effect, whatever its clip: with 1.5 each effect holds its caller for
        /// 1.5 seconds.
        /// </summary>
        [SerializeField] private float _animationSeconds = 1.5f;

        public IEnumerator PlayCashAnimation()
        {
            Debugger.Log("Store: cash pouring into the purse");
            yield return Play(_cashAnimator);
        }

        public IEnumerator PlaySpinAnimation()
        {
            Debugger.Log("Store: spins filling the spin bar");
            yield return Play(_spinsAnimator);
        }

        public void PlaySpecialOfferAnimation(List<BundleItem> bundleItems, Action onAnimationEnded)
        {
            // Returns at once; the caller learns of the end only through onAnimationEnded.
            StartCoroutine(PlaySpecialOffer(bundleItems, onAnimationEnded));
        }

        private IEnumerator PlaySpecialOffer(List<BundleItem> bundleItems, Action onAnimationEnded)
        {
            if (bundleItems != null)
            {
                foreach (var item in bundleItems)
                {
                    Debugger.Log(string.Format("Store: special offer chest gives {0} {1}", item.GetFormatedAmount(), item.Valuable));
                }
            }
            yield return Play(_specialOfferChestAnimator);
            // The bus hears of the end before the callback runs, so listeners react before the
            // caller continues.
            JellyServiceLocator.AnimationsEventBus.ReportSpecialOfferChestAnimationEnd();
            if (onAnimationEnded != null)
            {
                onAnimationEnded();
            }
        }

        private IEnumerator Play(Animator animator)
        {
            if (animator != null)
            {
                animator.SetTrigger(PLAY_TRIGGER);
            }
            // The wait runs even with no animator assigned, so callers keep the same timing.
            yield return new WaitForSeconds(_animationSeconds);
        }
    }
}
