namespace PirateKings.Assets.Game.MyPirateAvatar.AnimationSequences
{
    using System;
    using System.Collections;
    using PirateKings.Framework.DataTypes;
    using PirateKings.Game.MyPirateAvatar.DataTypes;
    using global::MideRel;
    using global::MideRel.Extensions;
    using UnityEngine;
    using TMPro;

    /// <summary>
    /// Magic chest animation sequence that is played when a pirate is bought
    /// </summary>
    public class AvatarBoughtSequence : MonoBehaviour
    {
        /// <summary>
        /// How much time will player have to open the chest before it opens automatically
        /// </summary>
        private const float CHEST_OPEN_TIMOUT_SECS = 3;

        /// <summary>
        /// Name of initial state
        /// </summary>
        private const string INITIAL_STATE_NAME = "Initial";

        #region Triggers
        /// <summary>
        /// Name of avatar trigger
        /// </summary>
        private const string AVATAR_TRIGGER_NAME = "Avatar";

        /// <summary>
        /// Name of chest appear trigger
        /// </summary>
        private const string PEARL_CHEST_APPEAR_TRIGGER_NAME = "PearlChestAppear";

        /// <summary>
        /// Name of wooden chest appear trigger
        /// </summary>
        private const string WOODEN_CHEST_APPEAR_TRIGGER_NAME = "WoodenChestAppear";

        /// <summary>
        /// Name of chest open anim trigger
        /// </summary>
        private const string PEARL_CHEST_OPEN_TRIGGER_NAME = "PearlChestOpen";
        
        /// <summary>
        /// Name of wooden chest open anim trigger
        /// </summary>
        private const string WOODEN_CHEST_OPEN_TRIGGER_NAME = "WoodenChestOpen";

        /// <summary>
        /// Name of avatar hide triger
        /// </summary>
        private const string HIDE_TRIGGER_NAME = "AvatarHide";

        /// <summary>
        /// Name of avatar hide for dublicate triger
        /// </summary>
        private const string HIDE_FOR_DUPLICATE_TRIGGER_NAME = "AvatarHideForDuplicate";
        #endregion

        #region Serialized fields
        /// <summary>
        /// Chest animator
        /// </summary>
        [SerializeField]
        private Animator _magicChestAnimator;

        /// <summary>
        /// Renderer that holds avatar standing pose
        /// </summary>
        [SerializeField]
        private SpriteRenderer _avatarStandingRenderer;

        /// <summary>
        /// Renderer that holds avatar flag pose
        /// </summary>
        [SerializeField]
        private MeshRenderer _avatarFlagRenderer;

        /// <summary>
        /// Effect particle system
        /// </summary>
        [SerializeField]
        private ParticleSystem _effectParticleSystem;

        /// <summary>
        /// Sprite renderer for showing new. Used just to turn it off and on
        /// </summary>
        [SerializeField]
        private SpriteRenderer _spriteRenderer;
        /// <summary>
        /// Text for showing "new". Used just to turn it off and on
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _newText;

        /// <summary>
        /// Color for common category pirate
        /// </summary>
        [SerializeField]
        private Color _commonColor;

        /// <summary>
        /// Color for rare category pirate
        /// </summary>
        [SerializeField]
        private Color _rareColor;
 
        /// <summary>
        /// Color for legendary category pirate
        /// </summary>
        [SerializeField]
        private Color _legandaryColor;

        /// <summary>
        /// Color for special category pirate
        /// </summary>
        [SerializeField]
        private Color _specialColor;
        #endregion

        /// <summary>
        /// Whether player has clicked on a chest while it is waiting to get open
        /// </summary>
        private bool _isChestClicked;

        /// <summary>
        /// Running chest open timeout, if any
        /// </summary>
        private Coroutine _chestOpenTimeoutCoroutine;

        /// <summary>
        /// Sprite that is used to show the duplicate avatar
        /// </summary>
        private Sprite _duplicateSprite;

        /// <summary>
        /// Flag texture that is used to show the duplicate avatar
        /// </summary>
        private Texture2D _duplicateFlag;

        /// <summary>
        /// Sequence data that includes avatar info and chest type
        /// </summary>
        private PirateAvatarReceiveSequenceData _sequenceData;

        /// <summary>
        /// Triggeres when avatar is revealed
        /// </summary>
        public event Action RevealedAnimFinished;

        #region Unity callbacks
        /// <summary>
        /// Start
        /// </summary>
        protected void Start()
        {
            // Subscribed in Start with no matching unsubscribe, so the event bus keeps this object
            // referenced after it is destroyed.
            JellyServiceLocator.AnimationsEventBus.AvatarRevealAnimationFinished += OnRevealedAnimFinished;
            JellyServiceLocator.AnimationsEventBus.NewPirateAvatarBoughtHideAnimationFinished +=
                OnNewPirateAvatarBoughtHideAnimationFinished;
        }

        /// <summary>
        /// Reveal Animation finished
        /// </summary>
        private void OnRevealedAnimFinished()
        {
            // SafeInvoke lets the reveal finish with no listeners attached.
            RevealedAnimFinished.SafeInvoke();
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Occurs when new pirate was bought and it slided down
        /// </summary>
        private void OnNewPirateAvatarBoughtHideAnimationFinished()
        {
            // The standing renderer is null-checked here but the flag renderer is not, so a
            // missing flag renderer throws on this callback.
            if (_avatarStandingRenderer != null)
            {
                _avatarStandingRenderer.sprite = null;
            }
            // Clearing the texture drops the last bought avatar's flag so it cannot flash on the
            // next appearance before SetAvatar runs.
            _avatarFlagRenderer.material.mainTexture = null;
        }
        #endregion

        #region API
        /// <summary>
        /// Starts animation
        /// </summary>
        /// <param name="sequenceData">Sequence data that includes avatar info and chest type</param>
        public void Appear(PirateAvatarReceiveSequenceData sequenceData)
        {
            _sequenceData = sequenceData;
           
            // Triggers left set by an earlier or cancelled run would otherwise fire at once on
            // this run; this also clears the tap flag so an old tap cannot open the new chest.
            ResetAllTriggers();

            SetNewTag(sequenceData.IsNew);

            // Colour is chosen before the appear trigger so the particles already show the right
            // category when they start.
            SetParticleEffectColor(sequenceData);

            // Only Avatar and Wooden chests get an appear trigger; any other chest type skips
            // straight to the avatar trigger below.
            if (_sequenceData.ChestType == ChestType.Avatar)
            {
                _magicChestAnimator.SetTrigger(PEARL_CHEST_APPEAR_TRIGGER_NAME);
            }

            if (_sequenceData.ChestType == ChestType.Wooden)
            {
                _magicChestAnimator.SetTrigger(WOODEN_CHEST_APPEAR_TRIGGER_NAME);
            }

            // Set for every chest type, after the chest trigger, so the animator can move from the
            // chest appear state into the avatar state.
            _magicChestAnimator.SetTrigger(AVATAR_TRIGGER_NAME);
        }

        /// <summary>
        /// Sets or hides "new tag" state for new avatar
        /// </summary>
        /// <param name="isNew">Whether to show "new avatar"</param>
        private void SetNewTag(bool isNew)
        {
            _spriteRenderer.enabled = isNew;
            _newText.enabled = isNew;
        }

        /// <summary>
        /// Sets color for particle effect according to avatar category
        /// </summary>
        /// <param name="sequenceData">Sequence data that includes avatar info</param>
        private void SetParticleEffectColor(PirateAvatarReceiveSequenceData sequenceData)
        {
            // An avatar missing from the inventory leaves the particle colour from the previous
            // run unchanged.
            var avatar = JellyServiceLocator.PirateAvatarsInventory[sequenceData.PirateAvatar];
            if (avatar == null)
            {
                return;
            }

            // Rare, Legendary and Special get their own colours; every other category, including
            // unknown ones, falls back to the common colour.
            var color = avatar.Category == PirateAvatarCategoryType.Rare ? _rareColor : 
                avatar.Category == PirateAvatarCategoryType.Legendary ? _legandaryColor : 
                avatar.Category == PirateAvatarCategoryType.Special ? _specialColor : _commonColor;
            // startColor is the older ParticleSystem API; it sets the colour of particles emitted
            // from now on, not ones already alive.
            _effectParticleSystem.startColor = color;
        }

        /// <summary>
        /// Resets all unity animator triggers
        /// </summary>
        private void ResetAllTriggers()
        {
            // Every chest, avatar and hide trigger is reset.
            _magicChestAnimator.ResetTrigger(PEARL_CHEST_APPEAR_TRIGGER_NAME);
            _magicChestAnimator.ResetTrigger(PEARL_CHEST_OPEN_TRIGGER_NAME);
            _magicChestAnimator.ResetTrigger(WOODEN_CHEST_APPEAR_TRIGGER_NAME);
            _magicChestAnimator.ResetTrigger(WOODEN_CHEST_OPEN_TRIGGER_NAME);
            _magicChestAnimator.ResetTrigger(AVATAR_TRIGGER_NAME);
            _magicChestAnimator.ResetTrigger(HIDE_TRIGGER_NAME);
            _magicChestAnimator.ResetTrigger(HIDE_FOR_DUPLICATE_TRIGGER_NAME);
            // Must be false before SetReadyToOpen starts the timeout, or the chest would open on
            // the first frame.
            _isChestClicked = false;
        }

        /// <summary>
        /// Sets new avatar ready to be opened
        /// </summary>
        /// <param name="standPoseSprite">Avatar stand pose sprite</param>
        /// <param name="flagTexture">Avatar flag texture</param>
        public void SetReadyToOpen(Sprite standPoseSprite, Texture2D flagTexture)
        {
            // Set avatar poses if they werent set on Appear
            SetAvatar(standPoseSprite, flagTexture);

            // Start a timeout that whether player has not clicked and chest has to open automatically
            StopChestOpenTimeout();
            _chestOpenTimeoutCoroutine = StartCoroutine(ChestOpenTimeout());
        }

        /// <summary>
        /// Saves avatar sprites that will be used to show pirate that we already have when player taps on chest
        /// </summary>
        /// <param name="standPoseSprite">Avatar stand pose sprite</param>
        /// <param name="flagTexture">Avatar flag texture</param>
        public void SaveAvatarForClaim(Sprite standPoseSprite, Texture2D flagTexture)
        {
            // Only stored here; nothing is shown until SetAvatarForClaim applies them.
            _duplicateSprite = standPoseSprite;
            _duplicateFlag = flagTexture;
        }

        /// <summary>
        /// Recovers saved avatar before player taps and set it
        /// </summary>
        public void SetAvatarForClaim()
        {
            SetAvatar(_duplicateSprite, _duplicateFlag);
            // The new tag is forced on whatever IsNew was in the sequence data.
            SetNewTag(true);
        }

        /// <summary>
        /// Sets avatar poses
        /// </summary>
        /// <param name="standPoseSprite">Avatar stand pose sprite</param>
        /// <param name="flagTexture">Avatar flag texture</param>
        private void SetAvatar(Sprite standPoseSprite, Texture2D flagTexture)
        {
            _avatarStandingRenderer.sprite = standPoseSprite;
            _avatarFlagRenderer.material.mainTexture = flagTexture;
        }

        /// <summary>
        /// Hides or slides avatar up
        /// </summary>
        public void Hide()
        {
            _magicChestAnimator.SetTrigger(HIDE_TRIGGER_NAME);
        }

        /// <summary>
        /// Hides or slides avatar to the right
        /// </summary>
        public void HideForDuplicate()
        {
            _magicChestAnimator.SetTrigger(HIDE_FOR_DUPLICATE_TRIGGER_NAME);
        }

        /// <summary>
        /// Cancels chest sequence and bricks it back to initial state
        /// </summary>
        public void CancelSequence()
        {
            StopChestOpenTimeout();
            ResetAllTriggers();
            // Play jumps straight to the initial state and skips transitions; the state name must
            // match the animator controller.
            _magicChestAnimator.Play(INITIAL_STATE_NAME);
        }

        /// <summary>
        /// Callback when chest is clicked/tapped
        /// </summary>
        public void OnChestClicked()
        {
            _isChestClicked = true;
        }
        #endregion

        /// <summary>
        /// Starts chest openning timeout and forces chest open after it times out
        /// </summary>
        private IEnumerator ChestOpenTimeout()
        {
            // Unscaled time keeps the 3 second timeout running while Time.timeScale is 0 or
            // reduced, for example behind a paused game.
            float timeoutTime = Time.unscaledTime + CHEST_OPEN_TIMOUT_SECS;
            // Ends on whichever comes first, a tap or the deadline; OpenChest runs once either
            // way.
            while (!_isChestClicked && timeoutTime > Time.unscaledTime)
            {
                yield return null;
            }

            OpenChest();
        }

        /// <summary>
        /// Stops the running chest open timeout, if any
        /// </summary>
        private void StopChestOpenTimeout()
        {
            if (_chestOpenTimeoutCoroutine != null)
            {
                StopCoroutine(_chestOpenTimeoutCoroutine);
                _chestOpenTimeoutCoroutine = null;
            }
        }

        /// <summary>
        /// Force chest open
        /// </summary>
        private void OpenChest()
        {
            // Every chest type other than Avatar gets the wooden open trigger, unlike Appear,
            // which sets nothing for other types.
            if (_sequenceData.ChestType == ChestType.Avatar)
            {
                _magicChestAnimator.SetTrigger(PEARL_CHEST_OPEN_TRIGGER_NAME);
            }
            else
            {
                _magicChestAnimator.SetTrigger(WOODEN_CHEST_OPEN_TRIGGER_NAME);
            }
        }
    }
}
