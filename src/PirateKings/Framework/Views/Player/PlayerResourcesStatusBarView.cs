/*
 * Shows the player's cash, spins, daily coins and up to three shields in a status bar, and
 * animates each kind of claim. Initialization writes the totals directly. A claim raises
 * ClaimAnimationStart, fires an Animator trigger and updates the running total at once; for cash
 * and spins it also tweens the displayed number from the old total to the new one. State machine
 * behaviours on the Animator report when a claim animation ends, which clears the matching
 * IsPlaying flag, raises ClaimAnimationEnded and restores the text canvas sorting order that a
 * claim may have raised.
 */
using System.Collections.Generic;
using MideRel.Extensions;
using PirateKings.Framework.Behaviours;
using PirateKings.Framework.DataTypes.Store;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Views.Player
{
    public class PlayerResourcesStatusBarView : View
    {
        /// <summary>
        /// The format item receives an already formatted string and only inserts it; ToString("N0")
        /// does the grouping, so 1234567 becomes "1,234,567" under an English culture.
        /// </summary>
        private const string CASH_FORMAT_STRING = "{0:n0}";

        private const string PLAY_CASH_CLAIMED_EFFECT_TRIGGER_NAME = "play_cash_claimed";
        private const string PLAY_SPINS_CLAIMED_EFFECT_TRIGGER_NAME = "play_spins_claimed";
        private const string PLAY_DAILY_COIN_CLAIMED_EFFECT_TEIGGER_NAME = "play_daily_coin_claimed";
        private const string PLAY_CANT_CLAIM_SHIELD_ANIMATION = "play_cant_claim_shield";
        private const string PLAY_EMERGENT_STOP_TRANSITION = "emergent_stop";

        /// <summary>
        /// Works the same way with a leading plus sign: a claim of 1500 shows as "+1,500" under an
        /// English culture.
        /// </summary>
        private const string CLAIMED_CASH_FORMAT_STRING = "+{0:n0}";

        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private TMPro.TextMeshProUGUI _cashAmountText;
        [SerializeField]
        private TMPro.TextMeshProUGUI _cashAmountClaimText;
        [SerializeField]
        private TMPro.TextMeshProUGUI _spinsAmountText;
        [SerializeField]
        private TMPro.TextMeshProUGUI _spinsAmountClaimText;
        [SerializeField]
        private TMPro.TextMeshProUGUI _dailyCoinsAmountText;
        [SerializeField]
        private TMPro.TextMeshProUGUI _dailyCoinsAmountClaimText;


        [SerializeField]
        private ValueToTween _cashTweener;
        /// <summary>
        /// The Inspector limits the tween time to the range 0.2 to 1.5.
        /// </summary>
        [SerializeField, Range(0.2f, 1.5f)]
        private float _cashTweenTime;
        [SerializeField]
        private ValueToTween _spinsTweener;
        [SerializeField, Range(0.2f, 1.5f)]
        private float _spinsTweenTime;

        [SerializeField]
        private GameObject _firstShieldObject;
        [SerializeField]
        private GameObject _secondShieldObject;
        [SerializeField]
        private GameObject _thirdShieldObject;

        [SerializeField]
        private ParticleSystem _firstShieldParticles;
        [SerializeField]
        private ParticleSystem _secondShieldParticles;
        [SerializeField]
        private ParticleSystem _thirdShieldParticles;

        [SerializeField]
        private bool _overrideSortingOrderForAnimatedText;
        [SerializeField]
        private Canvas _animatedTextCanvas;
        /// <summary>
        /// The sorting order used while the flag is on and a claim animation plays; afterwards the
        /// canvas returns to the order recorded in Awake.
        /// </summary>
        [SerializeField]
        public int _sortingOrderForTextDuringAnimation;

        public event System.Action<PlayerResourceType> ClaimAnimationEnded;
        public event System.Action<PlayerResourceType> ClaimAnimationStart;
        public event System.Action CantClaimShieldAnimationStart;

        /// <summary>
        /// Shield slots in fixed first, second, third order; the particle list uses the same
        /// indices, so a slot's index selects its particles.
        /// </summary>
        private IList<GameObject> _shieldObjects;

        /// <summary>
        /// Running totals that already include every claim, even while a tween is still showing an
        /// older number.
        /// </summary>
        private int _currentCashAmount;
		private int _currentSpinsAmount;
        private int _currentDailyCoinsAmount;

        private IList<ParticleSystem> _shieldParticles;

        private int _defaultAnimatedTextCanvasSortingOrder;

        protected override void Awake()
        {
            if (_animatedTextCanvas != null)
            {
                // Stores the canvas's scene sorting order so ResetAnimatedTextLayerOrder can
                // restore it.
                _defaultAnimatedTextCanvasSortingOrder = _animatedTextCanvas.sortingOrder;
            }

            _shieldObjects = new List<GameObject>();
            _shieldObjects.Add(_firstShieldObject);
            _shieldObjects.Add(_secondShieldObject);
            _shieldObjects.Add(_thirdShieldObject);

            _shieldParticles = new List<ParticleSystem>();
            _shieldParticles.Add(_firstShieldParticles);
            _shieldParticles.Add(_secondShieldParticles);
            _shieldParticles.Add(_thirdShieldParticles);

            IsPlayingCashAnimation = false;

			PlayerResourcesStatusBarUpdateAnimationEnded[] eventListeners = _animator.GetBehaviours<PlayerResourcesStatusBarUpdateAnimationEnded>();
            foreach (PlayerResourcesStatusBarUpdateAnimationEnded eventListener in eventListeners)
            {
                // Removing the handler before adding it keeps each behaviour at a single
                // subscription.
                eventListener.Ended -= OnClaimAnimationEnded;
                eventListener.Ended += OnClaimAnimationEnded;       
            }

            // The tweeners report intermediate values, and these handlers write them to the cash
            // and spins texts.
            _cashTweener.OnValueChanged += OnCashTweenerValueChanged;
            _spinsTweener.OnValueChanged += OnSpinsTweenerValueChanged;
        }

        public void InitializeStatusBar(int cashAmount, int spinsAmount, int dailyCoinsAmount, int shieldsAmount)
        {
            _currentCashAmount = cashAmount;
            SetCashAmount(_currentCashAmount);

            _currentSpinsAmount = spinsAmount;
            // Totals are written directly, with no tween or trigger, so initialization is instant.
            _spinsAmountText.text = _currentSpinsAmount.ToString();

            _currentDailyCoinsAmount = dailyCoinsAmount;
            _dailyCoinsAmountText.text = _currentDailyCoinsAmount.ToString();

            // Hiding first clears shields that were left on, so afterwards exactly the first
            // shieldsAmount slots are active; the count must not exceed the three slots.
            HideAllShields();            
            SetShieldsCount(shieldsAmount);
        }

        private void OnClaimAnimationEnded(PlayerResourceType claimedResourceType)
        {
            // Shield has no case and no flag, but when its animation ends it still raises
            // ClaimAnimationEnded and resets the sorting order.
            switch(claimedResourceType)
            {
                case PlayerResourceType.Cash:
                    IsPlayingCashAnimation = false;
                    break;
                case PlayerResourceType.Spins:
                    IsPlayingSpinsAanimation = false;
                    break;
                case PlayerResourceType.SlotMachineCoin:
                    IsPlayingDailyCoinAnimation = false;
                    break;
            }

            ClaimAnimationEnded.SafeInvoke(claimedResourceType);

            ResetAnimatedTextLayerOrder();
        }

        public void PlayCashClaimed(int claimedAmount)
        {
			IsPlayingCashAnimation = true;
            SetClaimedCashAmount(claimedAmount);
            // Tweens from the old total to the new one with an OutCirc ease. For example, 1000
            // plus 500 animates the text from 1000 to 1500, while the running total becomes 1500
            // at once, so a second claim during the tween starts from 1500.
            _cashTweener.Play(_currentCashAmount, (_currentCashAmount + claimedAmount), _cashTweenTime, Easing.EaseType.OutCirc, 0, false);
            _animator.SetTrigger(PLAY_CASH_CLAIMED_EFFECT_TRIGGER_NAME);
            _currentCashAmount += claimedAmount;

            ClaimAnimationStart.SafeInvoke(PlayerResourceType.Cash);

            // SetAnimatedTextLayerOrder does not check for null, so the canvas must be assigned
            // whenever this flag is on.
            if (OverrideSortingOrderForAnimatedText)
            {
                SetAnimatedTextLayerOrder();
            }
        }

        private void OnCashTweenerValueChanged(float currentValue)
        {
            // The cast truncates the tweened float, so 1249.8 shows as 1249.
            SetCashAmount((int)currentValue);
        }

        private void SetClaimedCashAmount(int claimedCashAmount)
        {
			_cashAmountClaimText.text = string.Format(CLAIMED_CASH_FORMAT_STRING, claimedCashAmount.ToString("N0"));
        }

        private void SetCashAmount(int cashAmount)
        {
            var formattedAmount = string.Format(CASH_FORMAT_STRING, cashAmount.ToString("N0"));
            _cashAmountText.text = formattedAmount;
        }

        public void PlaySpinsClaimed(int claimedSpins)
        {
            IsPlayingSpinsAanimation = true;
			// Spins are shown without grouping, for example "+25".
			_spinsAmountClaimText.text = string.Format("+{0}", claimedSpins);

            _spinsTweener.Play(_currentSpinsAmount, (_currentSpinsAmount + claimedSpins), _spinsTweenTime, Easing.EaseType.OutCirc, 0, false);
            _animator.SetTrigger(PLAY_SPINS_CLAIMED_EFFECT_TRIGGER_NAME);
			_currentSpinsAmount += claimedSpins;

            ClaimAnimationStart.SafeInvoke(PlayerResourceType.Spins);

            if (OverrideSortingOrderForAnimatedText)
            {
                SetAnimatedTextLayerOrder();
            }
        }

        private void OnSpinsTweenerValueChanged(float currentValue)
        {
            // Truncated in the same way as cash, but written without group separators.
            _spinsAmountText.text = ((int)currentValue).ToString();
        }

        public void PlayImpossibleToClaimShieldAnimation()
        {
            // No total changes and nothing tweens; only the trigger, the event and the optional
            // sorting-order change happen.
            _animator.SetTrigger(PLAY_CANT_CLAIM_SHIELD_ANIMATION);

            CantClaimShieldAnimationStart.SafeInvoke();

            if (OverrideSortingOrderForAnimatedText)
            {
                SetAnimatedTextLayerOrder();
            }
        }

        public void ShowShieldClaimed(int claimedAmount, System.Action onShieldClaimed)
        {
            // Each pass fills the first inactive slot, plays its particles with their children,
            // and calls onShieldClaimed and ClaimAnimationStart once for that shield. For example,
            // with only the first shield active and claimedAmount 3, slots two and three light up
            // and the third pass breaks out, so the callback runs twice.
            for (var i = 0; i < claimedAmount; i++)
            {
                GameObject shieldObject = null;
                int index = 0;
                if (TryGetNextInactiveShield(out shieldObject, out index))
                {
                    shieldObject.SetActive(true);
                    _shieldParticles[index].Play(true);
                    onShieldClaimed.SafeInvoke();

                    ClaimAnimationStart.SafeInvoke(PlayerResourceType.Shield);
                }
                else
                {
                    break;
                }
            }
        }

        private bool TryGetNextInactiveShield(out GameObject shield, out int index)
        {
            // Scans in slot order and returns the first slot whose activeSelf is false, or index
            // -1 when all three are on.
            for (var i = 0; i < _shieldObjects.Count; i++)
            {
                var shieldObject = _shieldObjects[i];
                if (!shieldObject.activeSelf)
                {
                    shield = shieldObject;
                    index = i;
                    return true;
                }
            }
            shield = null;
            index = -1;
            return false;
        }

        private void HideAllShields()
        {
            foreach (var shield in _shieldObjects)
            {
                shield.SetActive(false);
            }
        }

        private void SetShieldsCount(int shieldsCount)
        {
            // Turns slots on from the first upward without touching the later ones, which is why
            // InitializeStatusBar hides all shields first.
            for (var i = 0; i < shieldsCount; i++)
            {
                _shieldObjects[i].SetActive(true);
            }
        }

        public void PlayDailyCoinClaimed(int claimedCoins)
        {
            IsPlayingDailyCoinAnimation = true;
            _dailyCoinsAmountClaimText.text = string.Format("+{0}", claimedCoins);

            // Unlike cash and spins, the coin total is not tweened; the text jumps to the new
            // total at the same time as the trigger fires.
            _animator.SetTrigger(PLAY_DAILY_COIN_CLAIMED_EFFECT_TEIGGER_NAME);
			_currentDailyCoinsAmount += claimedCoins;
            _dailyCoinsAmountText.text = _currentDailyCoinsAmount.ToString();

            ClaimAnimationStart.SafeInvoke(PlayerResourceType.SlotMachineCoin);

            if (OverrideSortingOrderForAnimatedText)
            {
                SetAnimatedTextLayerOrder();
            }
        }

        public void ImmediateStop()
        {
            // Only fires the trigger; the IsPlaying flags are left as they are here.
            _animator.SetTrigger(PLAY_EMERGENT_STOP_TRANSITION);
        }

        public bool OverrideSortingOrderForAnimatedText
        { 
            get
            {
                return _overrideSortingOrderForAnimatedText;
            }
        }

        public void ResetAnimatedTextLayerOrder()
        {
            if (_animatedTextCanvas != null)
            {
                // Turns off override sorting and restores the order saved in Awake; if no canvas
                // is assigned, it does nothing.
                _animatedTextCanvas.overrideSorting = false;
                _animatedTextCanvas.sortingOrder = _defaultAnimatedTextCanvasSortingOrder;
            }
        }

        private void SetAnimatedTextLayerOrder()
        {
            _animatedTextCanvas.overrideSorting = true;
            _animatedTextCanvas.sortingOrder = _sortingOrderForTextDuringAnimation;
        }

        /// <summary>
        /// True from the start of a cash claim until an Animator behaviour reports that claim's
        /// end; Awake starts it as false.
        /// </summary>
        public bool IsPlayingCashAnimation
        {
            get; private set;
        }

        public bool IsPlayingSpinsAanimation
        {
            get; private set;
        }

        public bool IsPlayingDailyCoinAnimation
        {
            get; private set;
        }
    }
}
