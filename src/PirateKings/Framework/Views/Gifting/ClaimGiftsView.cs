/*
 * Shows the claim gifts screen: a status bar, a list of gift items built from a prefab, and
 * loading and empty panels. Callers switch modes with the three Switch methods, remove old items
 * with ClearGiftData and add one item per gift with AddGiftItem. Close and OnDestroy both stop the
 * status bar immediately, and Close then fires the ContentClose animator trigger.
 */
namespace PirateKings.Framework.Views.Gifting
{
    using System.Collections.Generic;

    using UnityEngine;

    using strange.extensions.mediation.impl;
    using PirateKings.Framework.Views.Player;

    using global::Web_Service.ServerObjects.DataObjects;

    using PirateKings.Assets.Scripts.Framework.Views.Gifting;


    /// <summary>
    /// Guarantees that the Animator fetched in Awake exists for Close.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class ClaimGiftsView : View
    {
        private const string CLOSE_CLAIM_GIFTS_VIEW_TRIGGER_NAME = "ContentClose";

        [SerializeField]
        private PlayerResourcesStatusBarView _statusBar;
        [SerializeField]
        private GameObject _giftForClaimItemPrefab;
        [SerializeField]
        private RectTransform _giftItemsListParentTransform;
        [SerializeField]
        private GameObject _loadingViewObject;
        [SerializeField]
        private GameObject _noGiftsViewObject;

        private Animator _rootAnimator;
        private IList<GameObject> _createdGiftsItems;
        private IList<GameObject> _shieldObjects;
        private IList<ParticleSystem> _shieldParticles;

        public PlayerResourcesStatusBarView PlayerStatusStatusBar { get { return _statusBar; } }

        protected override void Awake()
        {
            base.Awake();

            // Created here, so ClearGiftData and AddGiftItem depend on Awake having run.
            _createdGiftsItems = new List<GameObject>();
            _rootAnimator = GetComponent<Animator>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            PlayerStatusStatusBar.ImmediateStop();
        }

        public void ClearGiftData()
        {
            // Destroys every item added through AddGiftItem and then forgets them, so reloading
            // does not stack duplicates.
            foreach (var created in _createdGiftsItems)
            {
                Destroy(created);
            }
            _createdGiftsItems.Clear();
        }

        public void AddGiftItem(GiftData giftData)
        {
            var createdGameObject = Instantiate(_giftForClaimItemPrefab);
            var createdTransform = createdGameObject.GetComponent<RectTransform>();
            // false keeps the prefab's local layout values instead of preserving its world
            // position under the new parent.
            createdTransform.SetParent(_giftItemsListParentTransform, false);
            // The prefab must carry both a RectTransform and a GiftForClaimView.
            var forClaimView = createdGameObject.GetComponent<GiftForClaimView>();
            forClaimView.SetGiftData(giftData);
            _createdGiftsItems.Add(createdGameObject);
        }

        public void SwitchToLoadingGiftsMode()
        {
            _loadingViewObject.SetActive(true);
            _noGiftsViewObject.SetActive(false);
        }

        public void SwitchToGiftsListMode()
        {
            // List mode hides both panels; the list itself is not toggled here.
            _loadingViewObject.SetActive(false);
            _noGiftsViewObject.SetActive(false);
        }

        public void SwitchToHasNoGiftsMode()
        {
            _loadingViewObject.SetActive(false);
            _noGiftsViewObject.SetActive(true);
        }

        public void Close()
        {
            PlayerStatusStatusBar.ImmediateStop();
            _rootAnimator.SetTrigger(CLOSE_CLAIM_GIFTS_VIEW_TRIGGER_NAME);
        }
    }
}
