/*
 * Drives the powerup visuals around the wheel. PlayStorePowerupPurchasedFx spawns a bottle model
 * at a store icon and triggers its GoToWheel animation. When the bottle animator reports its Prep
 * state complete, the bottle is tweened to the screen center, which fires onReachedCenter and
 * PlayPowerupStartedFx. When it reports GoToWheel complete, the model is destroyed, onFxComplete
 * runs and a colored bottle-break burst plays. Purchase state lives in fields, so a second
 * purchase call before the first finishes overwrites it. The class also shows a multiplier text on
 * cash wins and hides the spin-regeneration particles around wheel switches and camera
 * transitions.
 */
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups;
using PirateKings.Assets.Scripts.Game.AnimationBehaviours.Powerups;
using PirateKings.Assets.Scripts.Game.Powerups;
using PirateKings.Framework.Behaviours;
using PirateKings.Framework.Signals.Gameplay.Wheel;
using Smackware.Promises;
using Smackware.TWeener;
using TMPro;

namespace PirateKings.Assets.Scripts.Framework.Services
{
    public class PowerupFxManager : MonoBehaviour
    {
        /// <summary>
        /// Trigger set on the pick-axe animator by PlayFastMinersPurchaseAnimation.
        /// </summary>
        private const string PLAY_PICK_AXE_ANIMATION_TRIGGER_NAME = "play_pick_axe_animation";
        /// <summary>
        /// Passed with _spinsCapBarSpeed to SpinBar.SetNewTimeToPlay each time the spin bar
        /// switches between its regular and spin-cap looks.
        /// </summary>
        private const float SPINS_CAP_BAR_MOVEMENT_SPEED = 2f;
        
        [Inject]
        public WheelSpinEndSignal SpinEndSignal
        {
            get;
            set;
        }
        
        [Inject]
        public IPowerupManager PowerupManager
        {
            get;
            set;
        }
        
        [HeaderAttribute("Cash Multiplier")]
        [SerializeField]
        private Transform _fxUiCanvas = null;
        
        [SerializeField]
        private Animator _wheelCenterPieceAnimator = null;
        
        [SerializeField]
        private GameObject _cashMultiplierTextPrefab = null;

        [SerializeField] private GameObject _fasterSpinRegenerationParticles = null;
        
        [SerializeField]
        private ParticleSystem _magentaBottleBreakParticles = null;
        
        [SerializeField]
        private ParticleSystem _orangeBottleBreakParticles = null;
        
        [SerializeField]
        private ParticleSystem _yellowBottleBreakParticles = null;
        
        [Space(10f)]
        [SerializeField]
        private PowerupTypeToModel[] _powerupTypeToModel = null;
        
        /// <summary>
        /// Used to find the screen center in world space at the bottle's own distance from this
        /// camera.
        /// </summary>
        [SerializeField]
        private Camera FXCamera = null;

        [SerializeField]
        private Animator _pickAxeAnimationController = null;
        
        [Range(.5f, 2f)]
        [SerializeField]
        private float _spinsCapBarSpeed = 1.5f;

        /// <summary>
        /// Built in Start and indexed directly by PlayStorePowerupPurchasedFx. A type with no entry
        /// throws KeyNotFoundException there.
        /// </summary>
        private IDictionary<PowerupType, GameObject> _modelsData = null;
        /// <summary>
        /// The bottle instance of the current purchase effect. It is destroyed when its GoToWheel
        /// state completes.
        /// </summary>
        private GameObject _powerupModel = null;
        private Action _onFxComplete = null;
        private Action _onReachedCenter = null;
        private Vector3 _startPosition;
        private Vector3 _centerScreenPos;
        /// <summary>
        /// Set by PlayFastMinersPurchaseAnimation, called when the pick-axe animation ends, then
        /// cleared.
        /// </summary>
        private Action _pickAxeAnimationEndedCallback;
        /// <summary>
        /// Remembered from the purchase call so the later animation callbacks know which break
        /// color and start effect to use.
        /// </summary>
        private PowerupType _powerupType;

        private void Awake()
        {
            // When the login variables turn powerups off, the whole object is destroyed so none of
            // these effects play.
            if (!LoginResponseContainer.LoginResponse.Variables.powerups_enabled)
            {
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            InitalizeModels();

            JellyServiceLocator.AnimationsEventBus.PowerupAnimationStateCompleted +=
                OnPowerupAnimationStateCompleted;
            JellyServiceLocator.AnimationsEventBus.WheelSwitchAnimationStarted += OnWheelSwitchAnimationStarted;
            JellyServiceLocator.AnimationsEventBus.WheelSwitchAnimationEnded += OnWheelSwitchAnimationEnded;
            JellyServiceLocator.GameplayEventBus.CameraTransitionStart += OnCameraTransitionStart;
            JellyServiceLocator.GameplayEventBus.CameraTransitionEnd += OnCameraTransitionEnd;

            var pickAxeAnimationEndedBehavior = _pickAxeAnimationController.GetBehaviour<PickAxeAnimationEndedBehavior>();
            // Removing before adding leaves exactly one subscription even if the handler was
            // already attached.
            pickAxeAnimationEndedBehavior.PickAxeAnimationEnded -= OnPickAxeAnimationEnded;
            pickAxeAnimationEndedBehavior.PickAxeAnimationEnded += OnPickAxeAnimationEnded;
        }

        private void OnCameraTransitionStart(TransitionManager.TransitionState startState,
            TransitionManager.TransitionState endState)
        {
            // Only leaving the Wheel state hides the particles, and only while SpinRegeneration is
            // active. OnCameraTransitionEnd shows them again on arriving at Wheel.
            var isSpinRegenerationActive = IsPowerUpActive(PowerupType.SpinRegeneration);
            var isStartingToTransitionToWheel =
                isSpinRegenerationActive && startState == TransitionManager.TransitionState.Wheel;
            if (isStartingToTransitionToWheel)
            {
                SetSpinRegenerationEffect(false);
            }
        }

        private bool IsPowerUpActive(PowerupType powerupType)
        {
            var powerup = PowerupManager.GetPowerUp(powerupType);
            // A powerup the manager cannot find counts as inactive.
            var isPowerUpActive = powerup != null && powerup.IsActive;
            return isPowerUpActive;
        }

        private void OnCameraTransitionEnd(TransitionManager.TransitionState endState)
        {
            var isSpinRegenerationActive = IsPowerUpActive(PowerupType.SpinRegeneration);
            var isFinishedTransitionToWheel
                = isSpinRegenerationActive && endState == TransitionManager.TransitionState.Wheel;
            if (isFinishedTransitionToWheel)
            {
                SetSpinRegenerationEffect(true);
            }
        }

        private void OnPickAxeAnimationEnded()
        {
            _pickAxeAnimationEndedCallback.SafeInvoke();
            // Cleared after the call so the callback runs once per
            // PlayFastMinersPurchaseAnimation.
            _pickAxeAnimationEndedCallback = null;
        }

        private void OnPowerupAnimationStateCompleted(PowerupBottleAnimationState state)
        {
            switch (state)
            {
                case PowerupBottleAnimationState.GoToWheel:
                    // The bottle has finished its flight, so the model goes away before the break
                    // particles appear at the wheel center.
                    Destroy(_powerupModel);
                    _onFxComplete.SafeInvoke();
                    _onFxComplete = null;
                    StartCoroutine(PlayBottleBreak());
                    break;
                case PowerupBottleAnimationState.Prep:
                    TweenPowerupBottleToCenter();
                    break;
                // States other than Prep and GoToWheel are ignored.
                default:
                    return;
            }
        }

        private IEnumerator PlayBottleBreak()
        {
            ParticleSystem particleSystemPrefab = null;

            // The powerup type picks the break color. MinersSpeed and any other type get no
            // prefab, so the coroutine ends at once.
            switch (_powerupType)
            {
                case PowerupType.CashMultiplier:
                    particleSystemPrefab = _yellowBottleBreakParticles;
                    break;
                case PowerupType.SpinCap:
                    particleSystemPrefab = _magentaBottleBreakParticles;
                    break;
                case PowerupType.SpinRegeneration:
                    particleSystemPrefab = _orangeBottleBreakParticles;
                    break;
            }

            if (particleSystemPrefab != null)
            {
                var particleSystemInstance = Instantiate(particleSystemPrefab);
                // Passing false keeps the prefab's local transform, so the burst sits relative to
                // the wheel center piece.
                particleSystemInstance.transform.SetParent(_wheelCenterPieceAnimator.transform, false);
                particleSystemInstance.Play();
                // The instance is removed after one duration of the system.
                yield return new WaitForSeconds(particleSystemInstance.duration);
                Destroy(particleSystemInstance.gameObject);
            }
        }

        private void InitalizeModels()
        {
            _modelsData = new Dictionary<PowerupType, GameObject>();
            foreach (var keyValuePair in _powerupTypeToModel)
            {
                // If a type appears twice in the inspector list, the first model wins and later
                // ones are ignored.
                if (!_modelsData.ContainsKey(keyValuePair.Type))
                {
                    _modelsData.Add(keyValuePair.Type, keyValuePair.Model);
                }
            }
        }

        [PostConstruct]
        public void ListenToWheelSpinSignal()
        {
            // Runs after injection, which is why SpinEndSignal is already set here.
            SpinEndSignal.AddListener(OnWheelSpinEnd);
        }

        private void OnWheelSpinEnd(WheelSegmentEconomy economy)
        {
            // Only cash segments can show the multiplier text.
            if (economy.EconomyType != WheelEconomyType.Cash) return;

            // The as cast yields null if the powerup is missing or of another class, and then
            // nothing plays.
            var cashMultiplier = PowerupManager.GetPowerUp(PowerupType.CashMultiplier) as CashMultiplierPowerup;

            if (cashMultiplier != null && cashMultiplier.IsActive)
                PlayBonusCashReceived(cashMultiplier.Multiplier);
        }

        private void PlayBonusCashReceived(int multiplier)
        {
            // Spawns at the last center computed by a purchase effect, or at the zero vector if
            // none ran yet. Parenting with false then treats those coordinates as local to the
            // canvas.
            var cashMultiplierText = (GameObject) Instantiate(_cashMultiplierTextPrefab, _centerScreenPos, Quaternion.identity);
            cashMultiplierText.transform.SetParent(_fxUiCanvas, false);
            // Appends to the prefab's existing text. If that text were "x", a multiplier of 3
            // would give "x3".
            cashMultiplierText.GetComponentInChildren<TextMeshProUGUI>().text += multiplier;
        }

        public void PlayFastMinersPurchaseAnimation(Action animationEndCallback)
        {
            _pickAxeAnimationEndedCallback = animationEndCallback;
            // The callback is stored before the trigger so OnPickAxeAnimationEnded can find it
            // when the animation's behaviour reports its end.
            _pickAxeAnimationController.SetTrigger(PLAY_PICK_AXE_ANIMATION_TRIGGER_NAME);
        }

        public void PlayStorePowerupPurchasedFx(GameObject powerupIcon, PowerupType powerupType, Action onReachedCenter,
            Action onFxComplete)
        {
            _onFxComplete = onFxComplete;
            _onReachedCenter = onReachedCenter;
            _powerupType = powerupType;
            var model = _modelsData[powerupType];
            // The model's half-depth along z, taken from its mesh bounds.
            var length = model.GetComponentInChildren<MeshRenderer>().bounds.extents.z;

            _startPosition = powerupIcon.transform.position;
            // The start is pulled back along z by that half-depth. An icon at z 10 with extents
            // 0.5 starts the bottle at z 9.5.
            _startPosition -= new Vector3(0f, 0f, length);

            var distanceFromCamera = Vector3.Distance(FXCamera.transform.position, _startPosition);

            // Viewport (0.5, 0.5) is the screen center. Using the start point's distance keeps the
            // tween target at about the same depth as the start.
            _centerScreenPos = FXCamera.ViewportToWorldPoint(new Vector3(.5f, .5f, distanceFromCamera));
            _powerupModel = (GameObject) Instantiate(model, _startPosition, Quaternion.identity);

            var animator = _powerupModel.GetComponentInChildren<Animator>();
            // Starting this animation leads to the Prep and GoToWheel completions handled in
            // OnPowerupAnimationStateCompleted.
            animator.SetTrigger("GoToWheel");
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.BottleJump, false, 0.55f, 1f);
        }

        private void TweenPowerupBottleToCenter()
        {
            // The bottle prefab needs a Vector3Tween component on its root, or this returns null.
            Vector3Tween vector3Tween = _powerupModel.GetComponent<Vector3Tween>();
            vector3Tween.From = _startPosition;
            vector3Tween.To = _centerScreenPos;
            Promise promise = vector3Tween.Play();
            // The bottle counts as reaching the center only when the tween's promise succeeds.
            promise.WhenSuccess(OnBottleAnimationReachedCenter);
        }

        private void OnBottleAnimationReachedCenter()
        {
            _onReachedCenter.SafeInvoke();
            _onReachedCenter = null;
            // Passing true makes the start effect play its animated form after a store purchase.
            PlayPowerupStartedFx(_powerupType, true);
        }

        /// <summary>
        /// With animate false, the CashMultiplier center piece jumps straight to its active state
        /// and the spin-cap bar swaps without its exit effect. MinersSpeed has no wheel effect
        /// here.
        /// </summary>
        public void PlayPowerupStartedFx(PowerupType powerupType, Boolean animate)
        {
            switch (powerupType)
            {
                case PowerupType.CashMultiplier:
                    if (!animate)
                    {
                        _wheelCenterPieceAnimator.Play("Powerup Active");
                    }

                    _wheelCenterPieceAnimator.SetBool("IsVisible", true);
                    break;
                case PowerupType.MinersSpeed:
                    break;
                case PowerupType.SpinCap:
                    TurnOnSpinsCapPowerup(animate);
                    break;
                case PowerupType.SpinRegeneration:
                    SetSpinRegenerationEffect(true);
                    break;
                default:
                    Debugger.Log("Trying to play invalid PowerType: " + powerupType, Debugger.LogLevelType.Error);
                    break;
            }
        }

        private void SetSpinRegenerationEffect(bool isOn)
        {
            _fasterSpinRegenerationParticles.SetActive(isOn);
        }

        private void TurnOnSpinsCapPowerup(bool animate)
        {
            // The powerup's Cap becomes the spin bar's capacity.
            var powerup = PowerupManager.GetPowerUp(PowerupType.SpinCap) as SpinCapPowerup;
            if (powerup == null)
            {
                Debugger.Log("tried to turn on spins cap powerup, but failed to get it -> powerup == null", Debugger.LogLevelType.Error);
                return;
            }
            var spinBar = SpinBar.Instance;
            if (animate)
            {
                // The timing is set before the exit effect and again inside its callback.
                // ReturnOldTimeToPlay then restores the earlier timing once the texture, capacity
                // and spin count are updated.
                spinBar.SetNewTimeToPlay(_spinsCapBarSpeed, SPINS_CAP_BAR_MOVEMENT_SPEED);
                spinBar.PlaySpinBarExitEffect(() =>
                {
                    spinBar.SwitchToSpinsCapTexture();
                    spinBar.SetPowerupCapacity(powerup.Cap);
                    spinBar.SetNewTimeToPlay(_spinsCapBarSpeed, SPINS_CAP_BAR_MOVEMENT_SPEED);
                    spinBar.UpdateSpinsBarVisual(GameManager.Instance.Spins);
                    spinBar.ReturnOldTimeToPlay();
                });
            }
            else
            {
                // The non-animated path swaps the texture and capacity at once and refreshes the
                // bar with the current spins.
                spinBar.SwitchToSpinsCapTexture();
                spinBar.SetPowerupCapacity(powerup.Cap);
                spinBar.UpdateSpinsBarVisual(GameManager.Instance.Spins);
            }
        }

        private void TurnOffSpinsCapPowerup()
        {
            var spinBar = SpinBar.Instance;
            spinBar.SetNewTimeToPlay(_spinsCapBarSpeed, SPINS_CAP_BAR_MOVEMENT_SPEED);
            // Mirrors the animated turn-on, going back to the regular texture and capacity.
            spinBar.PlaySpinBarExitEffect(() =>
            {
                spinBar.SwitchToRegularTexture();
                spinBar.ResetPowerupCapacity();
                spinBar.SetNewTimeToPlay(_spinsCapBarSpeed, SPINS_CAP_BAR_MOVEMENT_SPEED);
                spinBar.UpdateSpinsBarVisual(GameManager.Instance.Spins);
                spinBar.ReturnOldTimeToPlay();
            });
        }

        public void PlayPowerupStoppedFx(PowerupType powerupType)
        {
            switch (powerupType)
            {
                case PowerupType.CashMultiplier:
                    _wheelCenterPieceAnimator.SetBool("IsVisible", false);
                    break;
                case PowerupType.MinersSpeed:
                    break;
                case PowerupType.SpinCap:
                    TurnOffSpinsCapPowerup();
                    break;
                case PowerupType.SpinRegeneration:
                    SetSpinRegenerationEffect(false);
                    break;
                default:
                    Debugger.Log("Trying to stop invalid PowerType: " + powerupType, Debugger.LogLevelType.Error);
                    break;
            }
        }

        private void OnWheelSwitchAnimationStarted()
        {
            // Hidden during any wheel switch, whether or not the powerup is active.
            // OnWheelSwitchAnimationEnded shows it again only if the powerup is still active.
            SetSpinRegenerationEffect(false);
        }

        private void OnWheelSwitchAnimationEnded()
        {
            var isSpinRegenerationActive = IsPowerUpActive(PowerupType.SpinRegeneration);
            SetSpinRegenerationEffect(isSpinRegenerationActive);
        }

        protected void OnDestroy()
        {
            // Every subscription made in Start is removed here.
            JellyServiceLocator.AnimationsEventBus.PowerupAnimationStateCompleted -=
                OnPowerupAnimationStateCompleted;
            JellyServiceLocator.AnimationsEventBus.WheelSwitchAnimationStarted -= OnWheelSwitchAnimationStarted;
            JellyServiceLocator.AnimationsEventBus.WheelSwitchAnimationEnded -= OnWheelSwitchAnimationEnded;
            JellyServiceLocator.GameplayEventBus.CameraTransitionStart -= OnCameraTransitionStart;
            JellyServiceLocator.GameplayEventBus.CameraTransitionEnd -= OnCameraTransitionEnd;

            var pickAxeAnimationEndedBehavior = _pickAxeAnimationController.GetBehaviour<PickAxeAnimationEndedBehavior>();
            // The animator may no longer return the behaviour, so its unsubscribe is guarded.
            if (pickAxeAnimationEndedBehavior != null)
            {
                pickAxeAnimationEndedBehavior.PickAxeAnimationEnded -= OnPickAxeAnimationEnded;
            }
            
            // SpinEndSignal is null when injection never ran, and then there is no listener to
            // remove.
            if (SpinEndSignal == null)
            {
                return;
            }

            SpinEndSignal.RemoveListener(OnWheelSpinEnd);
        }
    }
}
