/*
 * Shows the player's chosen pirate avatar inside a bucket object and keeps that bucket's animator
 * in step with the camera, the menus and the island-finish sequence. Nothing is built at Start.
 * The bucket prefab is instantiated the first time the tutorial moves past AbandonAllOtherShips,
 * and the character prefab is loaded asynchronously before the bucket is shown and the camera and
 * bucket-animation events are subscribed. Every public bool property reads or writes an animator
 * parameter, so _bucketAnimator must exist before they are touched. Changing the avatar runs in
 * stages: closing the pirates page hides the bucket, closing the side menu swaps the character,
 * and IsAvatarReady marks the end of the swap.
 */
using MideRel;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using UnityEngine;
using PirateKings.GUI.MainMenu;

namespace PirateKings.Game.MyPirateAvatar.Controllers
{
    public class PlayerPirateCharacterBucketAppearanceController : MonoBehaviour 
    {
        #region ANIMATOR_PARAMS

        /// <summary>
        /// Names of the bool parameters and the one trigger on the bucket prefab's Animator. Each
        /// must match a parameter defined in that animator controller, or Unity logs a warning and
        /// the set has no effect.
        /// </summary>
        private const string IS_BUCKET_NEAR_THE_WHEEL_BOOL_KEY = "IsBucketNearTheWheel";
        private const string IS_BUCKET_NEAR_THE_ISLAND_BOOL_KEY = "IsBucketNearTheIsland";
        private const string IS_BUCKET_OUT_OF_SCREEN_BOOL_KEY = "IsBucketOutOfScreen";
        private const string IS_CAMERA_DURING_TRANSITION_BOOL_KEY = "IsCameraDuringTransition";
        private const string CAMERA_LOOKS_ON_THE_ISLAND_BOOL_KEY = "CameraLooksOnTheIsland";
        private const string CAMERA_LOOKS_ON_THE_WHEEL_BOOL_KEY = "CameraLooksOnTheWheel";
        private const string IS_AVATAR_READY_BOOL_KEY = "IsAvatarReady";
        /// <summary>
        /// A trigger, not a bool, so it has no property. It is fired through the bucket controller
        /// in PutBucketOutOfScreen.
        /// </summary>
        private const string PUT_OUT_OF_SCREEN_TRIGGER_NAME = "PutOutOfScreen";
        private const string CAMERA_GOES_FROM_WHEEL_TO_ISLAND_BOOL_KEY = "CameraGoesFromWheelToIsland";
        private const string CAMERA_GOES_FROM_ISLAND_TO_WHEEL_BOOL_KEY = "CameraGoesFromIslandToWheel";
        private const string CAMERA_GOES_FROM_DAILY_BONUS_TO_WHEEL_BOOL_KEY = "CameraGoesFromDailyBonusToWheel";
        private const string CAMERA_GOES_FROM_DAILY_BONUS_TO_ISLAND_BOOL_KEY = "CameraGoesFromDailyBonusToIsland";
        private const string FINISH_ISLAND_SEQUENCE_PLAYS = "FinishIslandSequencePlays";

        #endregion

        /// <summary>
        /// Prefab cloned by CreateBucket. It must carry a PlayerPirateCharacterBucketController,
        /// whose animator receives every parameter set in this class.
        /// </summary>
        [SerializeField] private GameObject _characterBucketPrefab;
        /// <summary>
        /// Only supplies the spawn position. Once its character is set, the bucket is moved onto
        /// this object's own transform.
        /// </summary>
        [SerializeField] private Transform _bucketInstantiatePosition;

        /// <summary>
        /// Controller of the single bucket instance. It stays null until the tutorial path creates
        /// the bucket.
        /// </summary>
        private PlayerPirateCharacterBucketController _characterInBucketController;
        private GameObject _bucketGameObject;
        /// <summary>
        /// Set only inside the character-load callback, so it turns true once the bucket is
        /// visible, not when CreateBucket runs.
        /// </summary>
        private bool _isPirateAvatarCreated;
        /// <summary>
        /// Avatar id selected when the side menu opened. It is compared with the selection when the
        /// pirates page begins to close, to tell whether anything changed.
        /// </summary>
        private string _playerAvatarIdBeforeMenuOpened;
        /// <summary>
        /// Target id of the pending swap. A newer selection can overwrite it while a swap is
        /// loading, and ChangeCurrentPlayerAvatar checks for that.
        /// </summary>
        private string _playerAvatarIdShouldBeSet;
        /// <summary>
        /// Null until the bucket exists. Handlers subscribed from Start check it before writing
        /// parameters.
        /// </summary>
        private Animator _bucketAnimator;
        /// <summary>
        /// True from the moment a different avatar is picked until ChangeCurrentPlayerAvatar starts
        /// applying it. If it is set again during a load, that load chains into another swap.
        /// </summary>
        private bool _pirateAvatarShouldBeChanged;

        /// <summary>
        /// Resolved through the service locator on each access, not cached.
        /// </summary>
        private IPirateAvatarsInventory Inventory
        {
            get { return JellyServiceLocator.PirateAvatarsInventory; }
        }

        #region GETTERS/SETTERS

        /// <summary>
        /// Each of these properties is a thin view over one animator parameter, with no backing
        /// field. Reading or writing one before _bucketAnimator is assigned throws a
        /// NullReferenceException.
        /// </summary>
        public bool IsBucketNearTheWheel
        {
            get { return _bucketAnimator.GetBool(IS_BUCKET_NEAR_THE_WHEEL_BOOL_KEY); }
            private set { _bucketAnimator.SetBool(IS_BUCKET_NEAR_THE_WHEEL_BOOL_KEY, value); }
        }

        public bool IsBucketNearTheIsland
        {
            get { return _bucketAnimator.GetBool(IS_BUCKET_NEAR_THE_ISLAND_BOOL_KEY); }
            private set { _bucketAnimator.SetBool(IS_BUCKET_NEAR_THE_ISLAND_BOOL_KEY, value); }
        }

        public bool IsBucketOutOfScreen
        {
            get { return _bucketAnimator.GetBool(IS_BUCKET_OUT_OF_SCREEN_BOOL_KEY); }
            private set { _bucketAnimator.SetBool(IS_BUCKET_OUT_OF_SCREEN_BOOL_KEY, value); }
        }

        public bool IsCameraDuringTransition
        {
            get { return _bucketAnimator.GetBool(IS_CAMERA_DURING_TRANSITION_BOOL_KEY); }
            private set { _bucketAnimator.SetBool(IS_CAMERA_DURING_TRANSITION_BOOL_KEY, value); }
        }

        public bool CameraLooksOnTheIsland
        {
            get { return _bucketAnimator.GetBool(CAMERA_LOOKS_ON_THE_ISLAND_BOOL_KEY); }
            private set { _bucketAnimator.SetBool(CAMERA_LOOKS_ON_THE_ISLAND_BOOL_KEY, value); }
        }

        public bool CameraLooksOnTheWheel
        {
            get { return _bucketAnimator.GetBool(CAMERA_LOOKS_ON_THE_WHEEL_BOOL_KEY); }
            private set { _bucketAnimator.SetBool(CAMERA_LOOKS_ON_THE_WHEEL_BOOL_KEY, value); }
        }

        public bool IsAvatarReady
        {
            get { return _bucketAnimator.GetBool(IS_AVATAR_READY_BOOL_KEY); }
            private set { _bucketAnimator.SetBool(IS_AVATAR_READY_BOOL_KEY, value); }
        }

        public bool CameraGoesFromWheelToIsland
        {
            get { return _bucketAnimator.GetBool(CAMERA_GOES_FROM_WHEEL_TO_ISLAND_BOOL_KEY); }
            private set { _bucketAnimator.SetBool(CAMERA_GOES_FROM_WHEEL_TO_ISLAND_BOOL_KEY, value); }
        }

        public bool CameraGoesFromIslandToWheel
        {
            get { return _bucketAnimator.GetBool(CAMERA_GOES_FROM_ISLAND_TO_WHEEL_BOOL_KEY); }
            private set { _bucketAnimator.SetBool(CAMERA_GOES_FROM_ISLAND_TO_WHEEL_BOOL_KEY, value); }
        }

        public bool CameraGoesFromDailyBonusToIsland
        {
            get { return _bucketAnimator.GetBool(CAMERA_GOES_FROM_DAILY_BONUS_TO_ISLAND_BOOL_KEY); }
            private set { _bucketAnimator.SetBool(CAMERA_GOES_FROM_DAILY_BONUS_TO_ISLAND_BOOL_KEY, value); }
        }

        public bool CameraGoesFromDailyBonusToWheel
        {
            get { return _bucketAnimator.GetBool(CAMERA_GOES_FROM_DAILY_BONUS_TO_WHEEL_BOOL_KEY); }
            private set { _bucketAnimator.SetBool(CAMERA_GOES_FROM_DAILY_BONUS_TO_WHEEL_BOOL_KEY, value); }
        }

        public bool FinishIslandSequencePlays
        {
            get { return _bucketAnimator.GetBool(FINISH_ISLAND_SEQUENCE_PLAYS); }
            private set { _bucketAnimator.SetBool(FINISH_ISLAND_SEQUENCE_PLAYS, value); }
        }

        #endregion

        /// <summary>
        /// Only tutorial, menu and finish-island events are subscribed here. Camera and
        /// bucket-animation events wait until the bucket exists, because their handlers write
        /// animator parameters without a null check.
        /// </summary>
        private void Start()
        {
            _isPirateAvatarCreated = false;
            SubscribeOnGameTutorialEvents();
            SubscribeOnMainMenuEvents();
            SubscribeOnFinishIslandSequenceEvents();
        }

        /// <summary>
        /// Removes every subscription, including the camera and animation ones that are added only
        /// once the bucket is created. Removing a delegate that was never added leaves the event
        /// unchanged.
        /// </summary>
        private void OnDestroy()
        {
            UnsubscribeFromMainCameraEvents();
            UnsubscribeFromGameTutorialEvents();
            UnsubscribeFromMainMenuEvents();
            UnsubscribeFromPlayerBucketAnimationEvents();
            UnsubscribeFromFinishIslandSequenceEvents();
        }

        /// <summary>
        /// Copies the camera's current view into the look flags once the bucket is ready, so they
        /// are right even if no transition has ended since then. If the camera is on any other
        /// state, for example SlotMachine, both flags are false.
        /// </summary>
        private void SetInitialAnimationParameterStates()
        {
            CameraLooksOnTheWheel = JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.Wheel;
            CameraLooksOnTheIsland = JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView;
        }

        /// <summary>
        /// Each subscribe helper removes the handler before adding it, so calling the helper twice
        /// still leaves exactly one subscription.
        /// </summary>
        private void SubscribeOnFinishIslandSequenceEvents()
        {
            JellyServiceLocator.GameplayEventBus.FinishIslandSequenceStarted -= OnFinishIslandSequenceStarted;
            JellyServiceLocator.GameplayEventBus.FinishIslandSequenceStarted += OnFinishIslandSequenceStarted;

            JellyServiceLocator.GameplayEventBus.FinishIslandSequenceEnd -= OnFinishIslandSequenceEnd;
            JellyServiceLocator.GameplayEventBus.FinishIslandSequenceEnd += OnFinishIslandSequenceEnd;
        }

        private void UnsubscribeFromFinishIslandSequenceEvents()
        {
            JellyServiceLocator.GameplayEventBus.FinishIslandSequenceStarted -= OnFinishIslandSequenceStarted;

            JellyServiceLocator.GameplayEventBus.FinishIslandSequenceEnd -= OnFinishIslandSequenceEnd;
        }

        /// <summary>
        /// Subscribed from Start, before any bucket exists. A start or end that arrives without an
        /// animator is dropped and not replayed later.
        /// </summary>
        private void OnFinishIslandSequenceStarted()
        {
            if (_bucketAnimator == null)
            {
                return;
            }

            FinishIslandSequencePlays = true;
        }

        private void OnFinishIslandSequenceEnd()
        {
            if (_bucketAnimator == null)
            {
                return;
            }

            FinishIslandSequencePlays = false;
        }

        /// <summary>
        /// Remembers the selection as the menu opens. Only the SideMenuOpened state is acted on.
        /// </summary>
        private void SideMenuOpened(MainMenuStateType mainMenuState)
        {
            if (mainMenuState == MainMenuStateType.SideMenuOpened)
            {
                _playerAvatarIdBeforeMenuOpened = JellyServiceLocator.MainMenuInterface.SelectedAvatarId;
            }
        }

        /// <summary>
        /// Applies a pending avatar swap when the side menu reports the SideMenu state. It acts
        /// only if OnMyPiratesMenuPageBeginClose has queued a swap.
        /// </summary>
        private void SideMenuClosed(MainMenuStateType mainMenuState)
        {
            if (mainMenuState != MainMenuStateType.SideMenu)
            {
                return;
            }

            if (_pirateAvatarShouldBeChanged == false)
            {
                return;
            }

            UpdateAvatarInTheBucket();
        }

        /// <summary>
        /// First stage of a swap. An unchanged selection does nothing. Otherwise the new id is
        /// queued, IsAvatarReady is cleared and the bucket is animated off screen, while the
        /// character itself is replaced later from SideMenuClosed.
        /// </summary>
        private void OnMyPiratesMenuPageBeginClose()
        {
            if (JellyServiceLocator.MainMenuInterface.SelectedAvatarId.Equals(_playerAvatarIdBeforeMenuOpened))
            {
                return;
            }

            if (_bucketAnimator == null)
            {
                // No bucket to swap yet: the choice is still made current and sent to the server.
                Inventory.SetCurrentPlayerAvatar(JellyServiceLocator.MainMenuInterface.SelectedAvatarId, true, false);
                return;
            }

            _pirateAvatarShouldBeChanged = true;
            _playerAvatarIdShouldBeSet = JellyServiceLocator.MainMenuInterface.SelectedAvatarId;
            // Clearing IsAvatarReady here is what lets UpdateAvatarInTheBucket proceed later,
            // since it requires both a pending change and a not-ready avatar.
            IsAvatarReady = false;
            PutBucketOutOfScreen();
        }

        /// <summary>
        /// Prevents applying a swap twice or when none was queued. IsAvatarReady is cleared when a
        /// swap is queued and set again when ChangeCurrentPlayerAvatar finishes or fails.
        /// </summary>
        private void UpdateAvatarInTheBucket()
        {
            if (_pirateAvatarShouldBeChanged && !IsAvatarReady)
            {
                ChangeCurrentPlayerAvatar();
            }
        }

        private void SubscribeOnMainMenuEvents()
        {
            JellyServiceLocator.MainMenuInterface.SideMenuOpened -= SideMenuOpened;
            JellyServiceLocator.MainMenuInterface.SideMenuOpened += SideMenuOpened;

            JellyServiceLocator.MainMenuInterface.SideMenuClosed -= SideMenuClosed;
            JellyServiceLocator.MainMenuInterface.SideMenuClosed += SideMenuClosed;

            JellyServiceLocator.GameplayEventBus.MyPiratesMenuPageBeginClose -= OnMyPiratesMenuPageBeginClose;
            JellyServiceLocator.GameplayEventBus.MyPiratesMenuPageBeginClose += OnMyPiratesMenuPageBeginClose;
        }

        private void UnsubscribeFromMainMenuEvents()
        {
            JellyServiceLocator.MainMenuInterface.SideMenuOpened -= SideMenuOpened;
            JellyServiceLocator.MainMenuInterface.SideMenuClosed -= SideMenuClosed;
            JellyServiceLocator.GameplayEventBus.MyPiratesMenuPageBeginClose -= OnMyPiratesMenuPageBeginClose;
        }

        private void SubscribeOnGameTutorialEvents()
        {
            JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;
            JellyServiceLocator.GameplayEventBus.TutorialStateChanged += OnTutorialStateChanged;
        }

        private void UnsubscribeFromGameTutorialEvents()
        {
            JellyServiceLocator.GameplayEventBus.TutorialStateChanged -= OnTutorialStateChanged;
        }

        /// <summary>
        /// Called only from the character-load callback in PlacePirateAvatarCharacterIntoBucket.
        /// </summary>
        private void SubscribeOnMainCameraEvents()
        {
            JellyServiceLocator.GameplayEventBus.CameraTransitionStart -= OnCameraTransitionStart;
            JellyServiceLocator.GameplayEventBus.CameraTransitionStart += OnCameraTransitionStart;

            JellyServiceLocator.GameplayEventBus.CameraTransitionEnd -= OnCameraTransitionEnd;
            JellyServiceLocator.GameplayEventBus.CameraTransitionEnd += OnCameraTransitionEnd;
        }

        private void UnsubscribeFromMainCameraEvents()
        {
            JellyServiceLocator.GameplayEventBus.CameraTransitionStart -= OnCameraTransitionStart;
            JellyServiceLocator.GameplayEventBus.CameraTransitionEnd -= OnCameraTransitionEnd;
        }

        /// <summary>
        /// Listens for animation events reporting where the bucket ended up. Each handler sets
        /// exactly one of the three position parameters.
        /// </summary>
        private void SubscribeOnPlayerBucketAnimationEvents()
        {
            JellyServiceLocator.AnimationsEventBus.PlayerBucketOutOfScreen -= OnPlayerBucketOutOfScreen;
            JellyServiceLocator.AnimationsEventBus.PlayerBucketOutOfScreen += OnPlayerBucketOutOfScreen;

            JellyServiceLocator.AnimationsEventBus.PlayerBucketNearTheIsland -= OnPlayerBucketNearTheIsland;
            JellyServiceLocator.AnimationsEventBus.PlayerBucketNearTheIsland += OnPlayerBucketNearTheIsland;

            JellyServiceLocator.AnimationsEventBus.PlayerBucketNearTheWheel -= OnPlayerBucketNearTheWheel;
            JellyServiceLocator.AnimationsEventBus.PlayerBucketNearTheWheel += OnPlayerBucketNearTheWheel;
        }

        private void UnsubscribeFromPlayerBucketAnimationEvents()
        {


            JellyServiceLocator.AnimationsEventBus.PlayerBucketNearTheIsland -= OnPlayerBucketNearTheIsland;

            JellyServiceLocator.AnimationsEventBus.PlayerBucketOutOfScreen -= OnPlayerBucketOutOfScreen;

            JellyServiceLocator.AnimationsEventBus.PlayerBucketNearTheWheel -= OnPlayerBucketNearTheWheel;
        }

        /// <summary>
        /// Instantiates the bucket at the spawn point with identity rotation, parents it under this
        /// object and leaves it inactive, so it stays hidden until a character is inside.
        /// GetComponent returns null if the prefab lacks the controller.
        /// </summary>
        private PlayerPirateCharacterBucketController CreateBucket()
        {
            _bucketGameObject = Object.Instantiate(
                _characterBucketPrefab,
                _bucketInstantiatePosition.position,
                Quaternion.identity);

            _bucketGameObject.transform.SetParent(gameObject.transform);
            _bucketGameObject.SetActive(false);

            return _bucketGameObject.GetComponent<PlayerPirateCharacterBucketController>();
        }

        /// <summary>
        /// Does nothing when the inventory has no current avatar, so a later tutorial state change
        /// can try again.
        /// </summary>
        private void CreateAndPlacePirateAvatarBucket()
        {
            if (Inventory.CurrentPlayerAvatar == null)
            {
                return;
            }

            _characterInBucketController = CreateBucket();
            // The animator is cached before the load starts, so from here on the null checks in
            // the event handlers pass.
            _bucketAnimator = _characterInBucketController.GetAnimator();

            PlacePirateAvatarCharacterIntoBucket(Inventory.CurrentPlayerAvatar);
        }

        /// <summary>
        /// Runs the setup only once the character prefab reference arrives. The order matters: the
        /// bucket is filled and positioned before SetActive(true) shows it, and the camera and
        /// animation handlers are attached only after _bucketAnimator is usable.
        /// </summary>
        private void PlacePirateAvatarCharacterIntoBucket(PirateAvatar avatar)
        {
            avatar.GetCharacterPrefabRef((callResult, characterPrefabRef) =>
            {
                _characterInBucketController.SetPirateAvatarCharacter(avatar.Id, characterPrefabRef);
                PutBucketNearTheWheelInstantly();

                _bucketGameObject.SetActive(true);

                _isPirateAvatarCreated = true;

                SubscribeOnMainCameraEvents();
                SubscribeOnPlayerBucketAnimationEvents();
                IsAvatarReady = true;

                SetInitialAnimationParameterStates();
            });
        }

        /// <summary>
        /// Snaps the bucket to this object's own transform, not to the spawn point used in
        /// CreateBucket.
        /// </summary>
        public void PutBucketNearTheWheelInstantly()
        {
            _characterInBucketController.InstantlyPutAtPosition(transform.position, transform.rotation);
        }

        /// <summary>
        /// Only fires the trigger. The position flags change later, when the animation raises
        /// PlayerBucketOutOfScreen.
        /// </summary>
        private void PutBucketOutOfScreen()
        {
            _characterInBucketController.PlayAnimationByTrigger(PUT_OUT_OF_SCREEN_TRIGGER_NAME);
        }

        /// <summary>
        /// Keeps the three position parameters mutually exclusive: each handler sets one true and
        /// the other two false.
        /// </summary>
        private void OnPlayerBucketNearTheWheel()
        {
            IsBucketNearTheWheel = true;
            IsBucketNearTheIsland = false;
            IsBucketOutOfScreen = false;
        }

        private void OnPlayerBucketNearTheIsland()
        {
            IsBucketNearTheIsland = true;
            IsBucketOutOfScreen = false;
            IsBucketNearTheWheel = false;
        }

        private void OnPlayerBucketOutOfScreen()
        {
            IsBucketOutOfScreen = true;
            IsBucketNearTheWheel = false;
            IsBucketNearTheIsland = false;
        }

        /// <summary>
        /// Second stage of a swap. The pending flag is cleared first, so a new selection made while
        /// the inventory call or prefab load is running sets it again and is noticed at the end.
        /// Example: a swap to A starts and the player then picks B. When A's prefab is shown, the
        /// flag is true and A differs from B, so the method runs again for B instead of marking the
        /// avatar ready.
        /// </summary>
        private void ChangeCurrentPlayerAvatar()
        {
            _pirateAvatarShouldBeChanged = false;

            // avatarId fixes the id for this call, while _playerAvatarIdShouldBeSet may change
            // before the callbacks run.
            string avatarId = _playerAvatarIdShouldBeSet;
            Inventory.SetCurrentPlayerAvatar(_playerAvatarIdShouldBeSet, true, false, false, result =>
            {
                // If the pending id has become empty, the inventory's current avatar is taken as
                // the target and the whole change runs again for it.
                if (string.IsNullOrEmpty(_playerAvatarIdShouldBeSet))
                {
                    _playerAvatarIdShouldBeSet = Inventory.CurrentPlayerAvatar.Id;
                    ChangeCurrentPlayerAvatar();
                    
                    return;
                }
            
                // Looked up by the captured id, not the field, so the prefab shown matches the id
                // this call asked for.
                PirateAvatar avatarToBeenSet = Inventory[avatarId];
            
                avatarToBeenSet.GetCharacterPrefabRef((callResult, characterPrefabRef) =>
                {
                    // On a failed load or a missing prefab the old character stays in the bucket.
                    // IsAvatarReady is still set, so the animator is not left waiting.
                    if (callResult != PirateAvatarsInventoryCallResultType.Ok ||
                        characterPrefabRef == null)
                    {
                        IsAvatarReady = true;
                        return;
                    }
            
                    _characterInBucketController.SetPirateAvatarCharacter(avatarId, characterPrefabRef);
            
                    // A newer selection queued during the load triggers another run. Otherwise the
                    // swap is finished.
                    if (_pirateAvatarShouldBeChanged &&
                        !avatarToBeenSet.Id.Equals(_playerAvatarIdShouldBeSet))
                    {
                        ChangeCurrentPlayerAvatar();
                    }
                    else
                    {
                        IsAvatarReady = true;
                    }
                });
            });
        }

        /// <summary>
        /// Raises IsCameraDuringTransition for any transition and sets at most one direction flag.
        /// For example, SlotMachine to Wheel sets only CameraGoesFromDailyBonusToWheel, while a
        /// pair not listed here, such as Wheel to SlotMachine, leaves all four false.
        /// </summary>
        private void OnCameraTransitionStart(TransitionManager.TransitionState from, TransitionManager.TransitionState to)
        {
            IsCameraDuringTransition = true;

            CameraGoesFromIslandToWheel = from == TransitionManager.TransitionState.MyIslandView &&
                                          to == TransitionManager.TransitionState.Wheel;

            CameraGoesFromWheelToIsland = from == TransitionManager.TransitionState.Wheel &&
                                          to == TransitionManager.TransitionState.MyIslandView;

            CameraGoesFromDailyBonusToIsland = from == TransitionManager.TransitionState.SlotMachine &&
                                          to == TransitionManager.TransitionState.MyIslandView;

            CameraGoesFromDailyBonusToWheel = from == TransitionManager.TransitionState.SlotMachine &&
                                               to == TransitionManager.TransitionState.Wheel;
        }

        /// <summary>
        /// Clears every direction flag and derives the look flags from the end state. Ending on a
        /// view other than the island or the wheel leaves both look flags false.
        /// </summary>
        private void OnCameraTransitionEnd(TransitionManager.TransitionState endState)
        {
            IsCameraDuringTransition = false;
            CameraLooksOnTheIsland = endState == TransitionManager.TransitionState.MyIslandView;
            CameraLooksOnTheWheel = endState == TransitionManager.TransitionState.Wheel;
            CameraGoesFromIslandToWheel = false;
            CameraGoesFromWheelToIsland = false;
            CameraGoesFromDailyBonusToIsland = false;
            CameraGoesFromDailyBonusToWheel = false;
        }


        /// <summary>
        /// Creates the bucket on the first tutorial change to a state ordered after
        /// AbandonAllOtherShips. The comparison relies on the enum's numeric order.
        /// </summary>
        private void OnTutorialStateChanged(TutorialManager.TutorialState oldState,
            TutorialManager.TutorialState newState)
        {
            if (_isPirateAvatarCreated)
            {
                return;
            }

            if (newState <= TutorialManager.TutorialState.AbandonAllOtherShips)
            {
                return;
            }
            CreateAndPlacePirateAvatarBucket();
        }
    }
}
