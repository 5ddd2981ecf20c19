/*
 * Keeps the side-menu notification badges and their total up to date. Start seeds the counters
 * from the SlotMachine, PirateAvatarController, CKM client and IslandCashCollector state, and then
 * subscribes to the gameplay event bus, pirate-settings loading and news processing. Each event
 * handler writes its counter and recomputes the total. The total is the sum of six counters read
 * back through private properties, so the counter components themselves are the only store of the
 * counts. OnDestroy removes every subscription.
 */
namespace PirateKings.GUI.MainMenu
{
    using global::MideRel;
    using UnityEngine;

    public class MainMenuSideMenuNotificationsHandler : MonoBehaviour
    {
        [SerializeField]
        private MainMenuNotificationCounter _totalNotificationCounter;
        [SerializeField]
        private MainMenuNotificationCounter _newsNotificationCounter;
        [SerializeField]
        private MainMenuNotificationCounter _shopNotificationCounter;
        [SerializeField]
        private MainMenuNotificationCounter _dailyBonusNotificationCounter;
        [SerializeField]
        private MainMenuNotificationCounter _myIslandsNotificationCounter;
        [SerializeField]
        private MainMenuNotificationCounter _myPiratesNotificationCounter;
        [SerializeField]
        private MainMenuNotificationCounter _freeChestVideoNotificationCounter;
        [SerializeField]
        private MainMenuRepeirIndicator _islandViewRepairIndicator;

        private void Start()
        {
            InitializeCounters();
            SubscribeOnGameplayEvents();
        }

        private void OnDestroy()
        {
            UnsubscribeFromGameplayEvents();
        }

        /// <summary>
        /// These properties read the values back from the counter components, so the total always
        /// reflects what the badges currently hold.
        /// </summary>
        private int NewsCount
        {
            get
            {
                return _newsNotificationCounter.NotificationsCount;
            }
        }

        private int ShopAvailableItemsCount
        {
            get
            {
                return _shopNotificationCounter.NotificationsCount;
            }
        }

        private int DailyBonusCoinsCount
        {
            get
            {
                return _dailyBonusNotificationCounter.NotificationsCount;
            }
        }

        private int MyIslandsAvailableActions
        {
            get
            {
                return _myIslandsNotificationCounter.NotificationsCount;
            }
        }

        private int MyPiratesNotificationsCount
        {
            get
            {
                return _myPiratesNotificationCounter.NotificationsCount;
            }
        }

        private int FreeChestVideoNotificationCount
        {
            get
            {
                return _freeChestVideoNotificationCounter.NotificationsCount;
            }
        }

        private void InitializeCounters()
        {
            // A missing SlotMachine counts as zero daily-bonus coins instead of throwing.
            int dailyBonusCoinsCount = (JellySingletonHolder<SlotMachine>.Instance == null) ?
                0 : JellySingletonHolder<SlotMachine>.Instance.CoinCount;
            _dailyBonusNotificationCounter.SetNotificationsCount(dailyBonusCoinsCount);

            // News and shop start at zero and are filled later by their events.
            _newsNotificationCounter.SetNotificationsCount(0);
            _shopNotificationCounter.SetNotificationsCount(0);

            SetMyPiratesNotificationCounter();

            UpdateTotalNotificationsCount();
            // The repair indicator starts hidden and is shown only by
            // OnIslandHasDamagedItemsChanged.
            _islandViewRepairIndicator.Hide();

            // The islands counter is shown only when the cash collector exists and is both enabled
            // and locked. Hiding the object does not clear its count, and
            // UpdateTotalNotificationsCount still adds that count.
            bool isIslandsCounterActive = JellySingletonHolder<IslandCashCollector>.Instance != null &&
                  (JellySingletonHolder<IslandCashCollector>.Instance.IsEnabled &&
                    JellySingletonHolder<IslandCashCollector>.Instance.IsLocked);

            SetMyIslandsNotificationsActivity(isIslandsCounterActive);
        }

        private void SetMyPiratesNotificationCounter()
        {
            // Without chest data the counter keeps its previous value. The PirateSettingsLoaded
            // subscription calls this method again once the settings arrive.
            if (JellyServiceLocator.PirateAvatarController.ChestButtonData == null)
            {
                return;
            }

            int newMastersPrice = JellyServiceLocator.PirateAvatarController.ChestButtonData.Price;
            CKMClient ckmClient = JellyServiceLocator.CkmClient;

            // Cash is read from the latest player image, not from the amount carried by the cash
            // event. With a price of 500, cash of 500 gives a badge of 1 and cash of 499 gives 0.
            int playerCash = ckmClient.LatestPlayerImage.Cash;
            if (playerCash >= newMastersPrice)
            {
                _myPiratesNotificationCounter.SetNotificationsCount(1);
            }
            else
            {
                _myPiratesNotificationCounter.SetNotificationsCount(0);
            }

            UpdateTotalNotificationsCount();
        }

        private void SetMyIslandsNotificationsActivity(bool isActive)
        {
            _myIslandsNotificationCounter.gameObject.SetActive(isActive);
            if (isActive)
            {
                // A newly shown counter is reset to zero until AvailableMiningPiratesCountChanged
                // supplies a count.
                _myIslandsNotificationCounter.SetNotificationsCount(0);
            }
        }

        private void SubscribeOnGameplayEvents()
        {
            // Each handler is removed before it is added, so calling this more than once never
            // leaves a duplicate subscription.
            JellyServiceLocator.GameplayEventBus.DailyBonusCoinsCountChanged -= OnDailyBonusCoinsCountChanged;
            JellyServiceLocator.GameplayEventBus.DailyBonusCoinsCountChanged += OnDailyBonusCoinsCountChanged;

            JellyServiceLocator.GameplayEventBus.AvailableMiningPiratesCountChanged -= OnAvailableMiningPiratesCountChanged;
            JellyServiceLocator.GameplayEventBus.AvailableMiningPiratesCountChanged += OnAvailableMiningPiratesCountChanged;

            JellyServiceLocator.GameplayEventBus.AvailableShopItemsCountChanged -= OnAvailableShopItemsCountChanged;
            JellyServiceLocator.GameplayEventBus.AvailableShopItemsCountChanged += OnAvailableShopItemsCountChanged;

            JellyServiceLocator.GameplayEventBus.NewsAmountChanged -= OnNewsAmountChanged;
            JellyServiceLocator.GameplayEventBus.NewsAmountChanged += OnNewsAmountChanged;

            JellyServiceLocator.GameplayEventBus.IslandHasDamagedItemsChanged -= OnIslandHasDamagedItemsChanged;
            JellyServiceLocator.GameplayEventBus.IslandHasDamagedItemsChanged += OnIslandHasDamagedItemsChanged;

            JellyServiceLocator.GameplayEventBus.PlayerVisualCashAmountChanged -= OnPlayerVisualCashAmountChanged;
            JellyServiceLocator.GameplayEventBus.PlayerVisualCashAmountChanged += OnPlayerVisualCashAmountChanged;

            JellyServiceLocator.PirateAvatarController.PirateSettingsLoaded -= SetMyPiratesNotificationCounter;
            JellyServiceLocator.PirateAvatarController.PirateSettingsLoaded += SetMyPiratesNotificationCounter;

            JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday -= UpdateTotalNotificationsCount;
            // The video event only triggers a recount. Nothing here sets the free-chest video
            // counter, which is only read.
            JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday += UpdateTotalNotificationsCount;

            // NewsManager.Instance is dereferenced here without a null check, unlike in the
            // unsubscribe path, so the singleton must exist when Start runs.
            JellySingletonHolder<NewsManager>.Instance.OnProcessNews -= OnProcessNews;
            JellySingletonHolder<NewsManager>.Instance.OnProcessNews += OnProcessNews;
        }

        private void OnPlayerVisualCashAmountChanged(int newAmount)
        {
            SetMyPiratesNotificationCounter();
        }

        private void OnIslandHasDamagedItemsChanged(bool hasDamagedItems)
        {
            // The repair indicator is a separate icon and adds nothing to the sum. The total is
            // still recomputed.
            _islandViewRepairIndicator.gameObject.SetActive(hasDamagedItems);
            UpdateTotalNotificationsCount();
        }

        private void OnNewsAmountChanged(int newsAmount)
        {
            _newsNotificationCounter.SetNotificationsCount(newsAmount);
            UpdateTotalNotificationsCount();
        }

        private void OnAvailableShopItemsCountChanged(int availableItemsCount)
        {
            _shopNotificationCounter.SetNotificationsCount(availableItemsCount);
            UpdateTotalNotificationsCount();
        }

        private void OnAvailableMiningPiratesCountChanged(int minersCount)
        {
            _myIslandsNotificationCounter.SetNotificationsCount(minersCount);
            UpdateTotalNotificationsCount();
        }

        private void OnDailyBonusCoinsCountChanged(int coinsCount)
        {
            _dailyBonusNotificationCounter.SetNotificationsCount(coinsCount);
            UpdateTotalNotificationsCount();
        }

        private void UnsubscribeFromGameplayEvents()
        {
            JellyServiceLocator.GameplayEventBus.DailyBonusCoinsCountChanged -= OnDailyBonusCoinsCountChanged;
            JellyServiceLocator.GameplayEventBus.AvailableMiningPiratesCountChanged -= OnAvailableMiningPiratesCountChanged;
            JellyServiceLocator.GameplayEventBus.AvailableShopItemsCountChanged -= OnAvailableShopItemsCountChanged;
            JellyServiceLocator.GameplayEventBus.NewsAmountChanged -= OnNewsAmountChanged;
            JellyServiceLocator.GameplayEventBus.IslandHasDamagedItemsChanged -= OnIslandHasDamagedItemsChanged;
            JellyServiceLocator.GameplayEventBus.PlayerVisualCashAmountChanged -= OnPlayerVisualCashAmountChanged;
            JellyServiceLocator.PirateAvatarController.PirateSettingsLoaded -= SetMyPiratesNotificationCounter;
            JellyServiceLocator.GameplayEventBus.UpdateRemaningVideosToday -= UpdateTotalNotificationsCount;

            // The null check lets teardown finish when NewsManager is no longer available.
            if (JellySingletonHolder<NewsManager>.Instance != null)
            {
                JellySingletonHolder<NewsManager>.Instance.OnProcessNews -= OnProcessNews;
            }
        }

        private void OnProcessNews(INewsItem[] newsItems, int amountUnread, bool receivedWhilePlaying,
            double secondsSinceLastReadNews)
        {
            // Unread items are added to the current news count rather than replacing it. A count
            // of 2 plus 3 unread becomes 5, and each further call adds again.
            OnNewsAmountChanged(amountUnread + NewsCount);
        }

        private void UpdateTotalNotificationsCount()
        {
            // For example, news 2, shop 1, daily coins 3, islands 0, pirates 1 and video 0 give a
            // total badge of 7.
            int totalCount = NewsCount + ShopAvailableItemsCount + DailyBonusCoinsCount +
                             MyIslandsAvailableActions + MyPiratesNotificationsCount + FreeChestVideoNotificationCount;

            _totalNotificationCounter.SetNotificationsCount(totalCount);
        }
    }
}
