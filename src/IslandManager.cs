/*
 * Runs the island side of the game: the player's own island, the three steal islands and the
 * attack island, plus item pricing. Server updates arrive through CkmClient.OnPlayerIslandChanged
 * and pass through OnPlayerIslandChangedInternal, which handles fireworks, starts an item refresh
 * coroutine, reports damage and raises OnReachedNewIsland. A steal round runs as a chain:
 * SetStealIslands, then OnReachedSteal, ShowStealInput, a button press, InitiateSteal,
 * StealCallback, ShowStealResult, OnHidActionPopup and finally ReturnToWheel. Along the way it
 * shares _stealIslandIndex, _inputLock and the load counters. Prices are stored statically by
 * UpdateShopPrices and read by the static GetItemPrice.
 */
using System.Collections;
using Assets.Scripts.Web_Service.ServerObjects;
using MideRel;
using PirateKings.Input;
using PirateKings.Managers.IncentiveManager;
using UnityEngine;

/// <summary>
/// Manages islands both for game logic and GUI
/// </summary>
public class IslandManager : JellySingleton<IslandManager, IslandManager>
{
    #region Constants
    /// <summary>
    /// Every one of the five item types must equal this level exactly, and be undamaged, for
    /// CheckIslandCompletion to report the island as finished.
    /// </summary>
    public const int ITEM_MAX_LEVEL = 5;

    private const int NATURE_BASE_PRICE = 0;
    private const int SHIP_BASE_PRICE = 1;
    private const int ARTIFACT_BASE_PRICE = 5;
    private const int BUILDING_BASE_PRICE = 3;
    private const int ANIMAL_BASE_PRICE = 2;

    private const int BASE_ITEM_PRICE = 50;

    private const float MinMulti = 1.1f;
    private const int CategoryChange = 50;
    #endregion

    #region Members
    /// <summary>
    /// TalviVo cash snapshot taken in InitiateSteal before the request is sent. ShowStealResult
    /// passes it to analytics and compares the stolen amount against it.
    /// </summary>
    private int _previousTalviVoCash = 0;
    /// <summary>
    /// Number of steal islands whose items have finished loading. It is reset to zero by
    /// SetStealIslands, and the steal input appears once it reaches 3 and _didReachSteal is set.
    /// </summary>
    private int _loadedStealIslands = 0;
    /// <summary>
    /// Set by OnReachedSteal. It also decides the argument that OnStealIslandItemsLoaded passes to
    /// ReturnIsland.
    /// </summary>
    private bool _didReachSteal = false;
    /// <summary>
    /// Index of the island the player picked. It is written in InitiateSteal after the one-second
    /// button effect, and read by StealCallback, ShowStealResult, OnHidActionPopup and
    /// ReturnToWheel.
    /// </summary>
    private int _stealIslandIndex;
    /// <summary>
    /// Captured in Start and used as the resting position that the sea-level lerp offsets from.
    /// </summary>
    private Vector3 _originalPlayerIslandPos;
    /// <summary>
    /// Created in Start only after GameManager is initialised. SetSeaLevel depends on it existing.
    /// </summary>
    private ValueToTween _seaLevelValueTween;
    private MoveTween _playerIslandViewTween;
    /// <summary>
    /// Static so the static GetItemPrice can read it. It stays null until UpdateShopPrices receives
    /// a non-null list.
    /// </summary>
    private static IslandShopPrices _islandShopPrices;
    private bool _isPlayerIslandInWheelView;
    /// <summary>
    /// Handle of the current input lock. ShowStealInput takes a GuiOnly lock and InitiateSteal
    /// swaps it for a None lock. The handle is released on StealCallback's failure paths or near
    /// the end of ShowStealResult.
    /// </summary>
    private InputLockObject _inputLock;
    #endregion

    #region Prefabs & Initial Setup
    public GameObject StealIslandContainer;
    public GameObject PlayerIslandContainer;
    public GameObject ViewIslandContainer;

    public Vector3 SmokeRotation = new Vector3(-90f, 0.0f, 0.0f);

    public Island[] StealIslands;

    public Island PlayerIsland;
    public Island AttackIsland;
    public GUIFader StealText;
    public float StealTextWebHeight = 6.830179f;

    public ParticleSystem FinishIslandFireworksParticles;

    public ParticleSystem Waves;
    public Transform Sea;
    public GameObject AttackIslandShallowWater;

    public Debris ItemDebrisPrefab;

    public float WebPlayerIslandWheelX = -9.069756f;
    public float WebPlayerIslandDefaultX = -1.069756f;
    public float WebPlayerIslandMoveTime = 0.9f;
    public Easing.EaseType WebPlayerIslandMoveEase = Easing.EaseType.Linear;
    #endregion

    #region Events

    /// <summary>
    /// Action that gets excecuted when the player reaches a new island (the action holds the current
    /// new level as its value)
    /// </summary>
    public event System.Action<int> OnReachedNewIsland;

    #endregion

    #region Properties
    /// <summary>
    /// Is true when the player reaches the final island and beats it
    /// </summary>
    public bool DidFinishMaxIsland
    {
        get
        {
            // The null checks come first, so DidFinishIsland is only evaluated when IslandObject
            // exists. The level must be at least MaxIslandLevel and every item must be maxed.
            return PlayerIsland != null && PlayerIsland.IslandObject != null &&
                PlayerIsland.IslandObject.Level >= Island.MaxIslandLevel &&
                DidFinishIsland;
        }
    }

    /// <summary>
    /// Returns true if all the items on the player island are max level
    /// </summary>
    public bool DidFinishIsland
    {
        // If IslandObject is null, CheckIslandCompletion takes its fallback branch, which reads
        // the same PlayerIsland.IslandObject.
        get { return CheckIslandCompletion(PlayerIsland.IslandObject); }
    }

    /// <summary>
    /// Returns true if the island flag should be visible, in other situations it's hidden
    /// </summary>
    public bool IsPlayerIslandFlagVisible
    {
        get
        {
            // The flag shows only in these four tutorial states. IsPlayerShallowWaterVisible below
            // uses the identical set.
            return TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.None ||
                TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.BasicGame ||
                TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.Ended ||
                TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.ReturnToWheel;
        }
    }

    /// <summary>
    /// Returns true if the island shallow water should be visible, in other situations it's hidden
    /// </summary>
    public bool IsPlayerShallowWaterVisible
    {
        get
        {
            return TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.None ||
                TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.BasicGame ||
                TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.Ended ||
                TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.ReturnToWheel;
        }
    }

    public Vector3 PlayerIslandDefaultPos
    {
        get
        {
            // Only X comes from the inspector field. Y and Z follow the container's current local
            // position; PlayerIslandWheelPos works the same way with WebPlayerIslandWheelX.
            var pos = PlayerIslandContainer.transform.localPosition;
            return new Vector3(WebPlayerIslandDefaultX,
                               pos.y,
                               pos.z);
        }
    }

    public Vector3 PlayerIslandWheelPos
    {
        get
        {
            var pos = PlayerIslandContainer.transform.localPosition;
            return new Vector3(WebPlayerIslandWheelX,
                               pos.y,
                               pos.z);
        }
    }

    #endregion

    public override void Init()
    {
    }

    /// <summary>
    /// Setup for the prefabs and other stuff
    /// </summary>
    void Start()
    {
        // Without an initialised GameManager nothing below runs. The sea tween, the event
        // subscriptions and the original island position are all skipped.
        if (!GameManager.Instance.IsInit)
        {
            return;
        }
        _seaLevelValueTween = gameObject.AddComponent<ValueToTween>();
        // The tween reports values between 0 and 1, and OnSeaLevelValueChanged turns each value
        // into sea and island positions.
        _seaLevelValueTween.OnValueChanged += OnSeaLevelValueChanged;

        PlayerIsland.SetFlag(GameManager.Instance.PlayerMetadata.Flag);

        DisableStealIslands();
        DisableViewIsland();

        // Removing the handler before adding it leaves exactly one registration of this handler,
        // even if it was already attached.
        CkmClient.OnPlayerIslandChanged -= OnPlayerIslandChanged;
        CkmClient.OnPlayerIslandChanged += OnPlayerIslandChanged;

        GUIManager.Instance.OnChangedProfileSettings -= OnChangedProfileSettings;
        GUIManager.Instance.OnChangedProfileSettings += OnChangedProfileSettings;
        // Each steal button reports its island index to OnStealButtonPressed, which starts the
        // steal request.
        for (var i = 0; i < GUIManager.Instance.StealButtons.Length; i++)
        {
            GUIManager.Instance.StealButtons[i].OnButtonPressed += OnStealButtonPressed;
        }
        // Read before any sea-level tween has moved the island, so the lerp in
        // OnSeaLevelValueChanged starts from the resting height.
        _originalPlayerIslandPos = PlayerIsland.transform.localPosition;

        if (PlayerIsland.FlagAnimation != null)
        {
            PlayerIsland.InitializeFlag(IsPlayerIslandFlagVisible);
        }

        // This relies on enum order: shallow water is toggled here only in tutorial states earlier
        // than ShowSeaLevelFirstTime.
        if (PlayerIsland.ShallowWater != null && TutorialManager.Instance.CurrentState < TutorialManager.TutorialState.ShowSeaLevelFirstTime)
        {
            PlayerIsland.ShallowWater.SetActive(IsPlayerShallowWaterVisible);
        }
    }

    protected override void OnDestroy()
    {
        // GUIManager may already be gone during teardown, so its event is only unsubscribed when
        // the instance still exists.
        if (GUIManager.Instance != null)
        {
            GUIManager.Instance.OnChangedProfileSettings -= OnChangedProfileSettings;
        }
        CkmClient.OnPlayerIslandChanged -= OnPlayerIslandChanged;

        base.OnDestroy();
    }

    /// <summary>
    /// Moves the player island from wheel view to island view
    /// </summary>
    /// <param name="toWheelView">Moves from wheel view to island view</param>
    public void MovePlayerIsland(bool toWheelView)
    {
    }

    /// <summary>
    /// Saves the price list that the server sent
    /// </summary>
    /// <param name="islandShopPrices">The prices per level per type</param>
    public void UpdateShopPrices(IslandShopPrices islandShopPrices)
    {
        // A null list is ignored, so the previously stored prices remain in use.
        if (null != islandShopPrices)
        {
            _islandShopPrices = islandShopPrices;
        }
    }

    /// <summary>
    /// Sets the state of the island and changes the sea level
    /// </summary>
    /// <param name="island">The island meant for the change</param>
    public void InitializePlayerIsland(PlayerIsland island, System.Action endCallback)
    {
        // The island data is applied first. Players still before the BasicGame tutorial state then
        // get the island sunk and its waves hidden.
        OnPlayerIslandChangedInternal(island, endCallback);

        if (TutorialManager.Instance.CurrentState < TutorialManager.TutorialState.BasicGame)
        {
            PlayerIsland.SinkIsland(true);
            PlayerIsland.HideWaves();
        }
    }

    // profile settings changed callback
    private void OnChangedProfileSettings(byte avatar, byte flag)
    {
        PlayerIsland.SetFlag(flag);
    }

    // sea level value changed
    private void OnSeaLevelValueChanged(float currentValue)
    {
        // currentValue runs from 0 to 1 and moves the sea and the island down by the same amount,
        // up to half a unit. For example, 0.5 lowers both by 0.25 from their rest positions.
        Sea.localPosition = Vector3.Lerp(Vector3.zero,
            Vector3.down * 0.5f,
            currentValue);
        PlayerIsland.transform.localPosition = Vector3.Lerp(_originalPlayerIslandPos,
            _originalPlayerIslandPos + Vector3.down * 0.5f,
            currentValue);
    }

    /// <summary>
    /// Called when the player island changes (when to update its items).
    /// </summary>
    /// <param name="playerIsland">Player island.</param>
    public void OnPlayerIslandChanged(PlayerIsland playerIsland)
    {
        OnPlayerIslandChangedInternal(playerIsland);
    }

    /// <summary>
    /// Called when the player island changes.
    /// </summary>
    /// <param name="playerIsland">Island</param>
    /// <param name="endCallback">Called when the island items are set</param>
    private void OnPlayerIslandChangedInternal(PlayerIsland playerIsland, System.Action endCallback = null)
    {
        // The Unity object checks stop a callback that arrives after this manager was destroyed
        // from touching its components.
        if (!this || !gameObject || playerIsland == null)
        {
            return;
        }

        // Taken before the coroutines below start, so the comparison uses the level the scene
        // shows before this update.
        var isNewIslandLevel = PlayerIsland.CurrentLevel < playerIsland.Level;

        // A completed island starts the fireworks. The audio call is told whether the player is
        // currently in MyIslandView.
        if (CheckIslandCompletion(playerIsland))
        {
            FinishIslandFireworksParticles.Play();
            if (FireworksAudioManager.Instance != null)
            {
                FireworksAudioManager.Instance.Play(TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView);
            }
        }
        else
        {
            // An incomplete island stops any fireworks particles and audio still running from an
            // earlier completion.
            if (FinishIslandFireworksParticles.isPlaying)
            {
                FinishIslandFireworksParticles.Stop();
            }
            if (FireworksAudioManager.Instance != null)
            {
                if (FireworksAudioManager.Instance.IsPlaying)
                {
                    FireworksAudioManager.Instance.Stop();
                }
            }
        }

        // update the player island
        if (TransitionManager.Instance != null &&
            TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView)
        {
            // In the player's island view, SetPlayerIsland also handles the shop, the name view
            // and the finish messages. Elsewhere only the items are refreshed.
            StartCoroutine(SetPlayerIsland(playerIsland, isNewIslandLevel, endCallback));
        }
        else
        {
            StartCoroutine(UpdatePlayerIsland(playerIsland, endCallback));
        }

        // Report whether any built item on the island is damaged
        bool hasDamagedIslandState = false;
        // Items that are null or at level 0 (not built) are skipped. The loop stops at the first
        // damaged built item.
        foreach (var item in playerIsland)
        {
            if (item == null || !item.IsDamaged || item.Level == (byte)0)
                continue;

            hasDamagedIslandState = true;
            break;
        }

        JellyServiceLocator.GameplayEventBus.ReportIslandHasDamagedIslandState(hasDamagedIslandState);

        // If the island is new, call the callback that triggered it
        if(isNewIslandLevel && OnReachedNewIsland != null)
        {
            // Subscribers receive the new island level, and only when it is higher than the
            // displayed one.
            OnReachedNewIsland(playerIsland.Level);
        }
    }

    /// <summary>
    /// Updates the player island.
    /// </summary>
    /// <returns>The player island.</returns>
    /// <param name="playerIsland">Island.</param>
    public IEnumerator UpdatePlayerIsland(PlayerIsland playerIsland, System.Action endCallback = null)
    {
        // Item directions are set only after SetItems has finished, because this call waits for
        // that coroutine.
        yield return StartCoroutine(PlayerIsland.SetItems(playerIsland, null, endCallback));
        IslandShop.Instance.SetItemDirections();
    }

    /// <summary>
    /// Sets the player island.
    /// </summary>
    /// <returns>The player island.</returns>
    /// <param name="playerIsland">Island.</param>
    public IEnumerator SetPlayerIsland(PlayerIsland playerIsland, bool newIsland, System.Action endCallback = null)
    {
        // Assigned first so that DidFinishMaxIsland and DidFinishIsland, read further down,
        // evaluate the incoming island.
        PlayerIsland.IslandObject = playerIsland;
        var islandShop = IslandShop.Instance;
        // An open shop panel is slid closed before the island's state is shown.
        if (islandShop.DraggbleUI.IsOpen)
        {
            yield return islandShop.DraggbleUI.WaitSlideClose();
        }

        // For a completed island, this branch hides the name view and shows either the
        // final-island message or the shop tab. It then ends without refreshing items or calling
        // endCallback.
        if (CheckIslandCompletion(playerIsland))
        {
            if (IslandNameView.Instance.IsOpen)
            {
                IslandNameView.Instance.Hide(false);
            }

            if (DidFinishMaxIsland)
            {
                GUIManager.Instance.ShowFinalIslandMessage();
            }
            else if (!islandShop.IsTabShowing)
            {
                StartCoroutine(islandShop.SetIslandShopVisibility(true));
            }
            yield break;
        }

        // For a new island level, no item refresh starts here. Otherwise the refresh runs as its
        // own coroutine and is not waited on.
        if (!newIsland)
        {
            StartCoroutine(UpdatePlayerIsland(playerIsland, endCallback));
        }

        // Hide the "finished island" message once the island is no longer complete
        if (GUIManager.Instance.FinishedIsland.IsVisible)
        {
            GUIManager.Instance.HideFinishIsland();
        }

        // The name view appears only for an existing island and only if it is not already open.
        if (!newIsland && !IslandNameView.Instance.IsOpen)
        {
            StartCoroutine(IslandNameView.Instance.Show(GameManager.Instance.PlayerMetadata));
        }
    }

    /// <summary>
    /// Checks if the island is maxed out
    /// </summary>
    /// <returns>True if all items are max level</returns>
    public bool CheckIslandCompletion(PlayerIsland island = null)
    {
        // A null argument means the current PlayerIsland.IslandObject. One damaged or non-maxed
        // item makes the result false: a level-5 but damaged Ship gives false.
        if (island != null)
        {
            return island.Animal.Level == ITEM_MAX_LEVEL && !island.Animal.IsDamaged &&
                island.Artifact.Level == ITEM_MAX_LEVEL && !island.Artifact.IsDamaged &&
                island.Building.Level == ITEM_MAX_LEVEL && !island.Building.IsDamaged &&
                island.Nature.Level == ITEM_MAX_LEVEL && !island.Nature.IsDamaged &&
                island.Ship.Level == ITEM_MAX_LEVEL && !island.Ship.IsDamaged;
        }
        else
        {
            return PlayerIsland.IslandObject.Animal.Level == ITEM_MAX_LEVEL && !PlayerIsland.IslandObject.Animal.IsDamaged &&
                PlayerIsland.IslandObject.Artifact.Level == ITEM_MAX_LEVEL && !PlayerIsland.IslandObject.Artifact.IsDamaged &&
                PlayerIsland.IslandObject.Building.Level == ITEM_MAX_LEVEL && !PlayerIsland.IslandObject.Building.IsDamaged &&
                PlayerIsland.IslandObject.Nature.Level == ITEM_MAX_LEVEL && !PlayerIsland.IslandObject.Nature.IsDamaged &&
                PlayerIsland.IslandObject.Ship.Level == ITEM_MAX_LEVEL && !PlayerIsland.IslandObject.Ship.IsDamaged;
        }
    }

    /// <summary>
    /// Handler for the hide / OK button of the info popup.
    /// </summary>
    private void OnHidActionPopup()
    {
        // Plays confetti and hides the found-TalviVo panel only if it is showing. It then hides
        // the chosen island's avatar and heads back to the wheel.
        if (GUIManager.Instance.FoundTalviVo.IsVisible)
        {
            StartCoroutine(ConfettiEffect.Instance.PlayDiagonalEffect(1.2f));
            GUIManager.Instance.HideFoundTalviVo();
        }

        StealIslands[_stealIslandIndex].HideAvatar();
        StartCoroutine(ReturnToWheel());
    }

    private IEnumerator ReturnToWheel()
    {
        // The islands the player did not pick are returned first. The chosen island is skipped
        // because the camera is zoomed on it.
        for (var i = 0; i < IslandManager.Instance.StealIslands.Length; i++)
        {
            if (i == _stealIslandIndex)
            {
                continue;
            }
            IslandManager.Instance.StealIslands[i].ReturnIsland(false);
        }

        // Zooms out from the chosen island and waits for the zoom to finish before the sound and
        // the transition back to the wheel.
        CameraManager.Instance.ZoomEnemyIsland(_stealIslandIndex, true);
        yield return new WaitForSeconds(CameraManager.Instance.GetZoomEnemyIslandTime(_stealIslandIndex));
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StealReturnToWheel);
        StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel, TransitionManager.TransitionTrigger.None));
    }

    /// <summary>
    /// Sets the steal island items.
    /// </summary>
    /// <returns>The steal islands.</returns>
    /// <param name="islands">Islands.</param>
    public IEnumerator SetStealIslands(PlayerIsland[] islands)
    {
        // Resets the round's counters. Each island is sunk and then loads its items on its own
        // coroutine, one island per frame. islands needs at least as many entries as StealIslands.
        StealIslandContainer.SetActive(true);
        _loadedStealIslands = 0;
        _didReachSteal = false;

        for (int i = 0; i < StealIslands.Length; i++)
        {
            StealIslands[i].SinkIsland(true);
            StartCoroutine(StealIslands[i].SetItems(islands[i], OnStealIslandItemsLoaded));
            yield return null;
        }
    }

    private void OnStealIslandItemsLoaded(Island island)
    {
        _loadedStealIslands++;
        // Passes true while the player has not yet arrived at the steal scene.
        island.ReturnIsland(!_didReachSteal);
        island.PlayWaterRipples();

        // Whichever happens last, the third island loading or the player arriving, triggers
        // ShowStealInput. The other path, OnReachedSteal, covers the opposite order, so the input
        // is shown once per round.
        if (_loadedStealIslands == 3 && _didReachSteal)
        {
            ShowStealInput();
        }
    }

    /// <summary>
    /// Called when the player arrives at the steal islands.
    /// </summary>
    public void OnReachedSteal()
    {
        // The flag is set before the count is checked, so an island that finishes loading
        // afterwards sees the arrival and shows the input itself.
        _didReachSteal = true;
        if (_loadedStealIslands == 3)
        {
            ShowStealInput();
        }
        else
        {
            StartCoroutine(ShowLoading());
        }
    }

    private IEnumerator ShowLoading()
    {
        LoadingIcon.Instance.Show();
        ResourceManager resourceManager = MideRel.JellyServiceLocator.ResourceManager;

        // Polls every frame, showing the resource manager's progress for whichever island is
        // loading, until all three have loaded.
        while (_loadedStealIslands != 3)
        {
            LoadingIcon.Instance.ShowPercent(resourceManager.GetIslandLoadProgress(resourceManager.CurrentLoadingIsland));
            yield return null;
        }
        LoadingIcon.Instance.Hide();
    }

    private void ShowStealInput()
    {
        StartCoroutine(GUIManager.Instance.ShowStealButtons());
        StartCoroutine(IslandManager.Instance.StealText.FadeIn());

        // A GuiOnly lock restricts input to the GUI while the steal buttons are up.
        _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.GuiOnly, name, "ShowStealInput", false));

        // Check if RV is available and user didn't reach the max RV steal cap
        var incentiveManager = JellyServiceLocator.IncentiveManager;
        // The rewarded-video steal offer appears only when videos are available, the steal video
        // cap is not reached and no tutorial is running.
        if (!incentiveManager.ReachedStealRVMaxCap && 
            !TutorialManager.Instance.InTutorial &&
            incentiveManager.IsVideosAvailable)
        {
            ActionPopupManager.Instance.ShowRvSteal();
        }
    }

    private void OnStealButtonPressed(byte islandIndex)
    {
        ActionPopupManager.Instance.HideRvSteal();
        StartCoroutine(InitiateSteal(islandIndex));
    }


    private IEnumerator InitiateSteal(byte islandIndex)
    {
        // Swaps the GUI-only lock for a None lock so that no input is taken while the request is
        // in flight.
        JellyServiceLocator.InputManager.UnlockInput(_inputLock);
        _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "InitiateSteal", false));

        StealText.FadeOut();
        StealTalviVoAvatar.Instance.PinToTopMenu();
        TopMenu.Instance.UnpinTop(false);
        GUIManager.Instance.PlayStealButtonEffect(islandIndex);
        // Waits one second so the button effect can play before the index is recorded and the
        // request is sent.
        yield return new WaitForSeconds(1.0f);

        _stealIslandIndex = islandIndex;
        _previousTalviVoCash = CkmClient.LatestPlayerImage.TalviVoCash;
        string[] friendIds = null;
        var preloginManager = JellyServiceLocator.PreloginManager;
        // Friend IDs are sent only when the prelogin data allows it. Otherwise null is sent.
        if (!preloginManager.Data.DontSendFacebookIdsToServer)
        {
            friendIds = JellyServiceLocator.PirateKingsFacebook.PlayingFriendsIds;
        }
        
        CkmClient.Steal(islandIndex, friendIds, StealCallback);
    }

    private void StealCallback(StealResponse stealResponse)
    {
        // On a connection failure or no response, the lock is released and the steal buttons,
        // steal menu and top-bar avatar are restored so the player can pick again. ShowStealInput
        // takes a fresh GUI lock.
        if (stealResponse == null || stealResponse.IsConnectionFailure)
        {
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
            ShowStealInput();
            StartCoroutine(StealMenu.Instance.Show());
            StealTalviVoAvatar.Instance.MoveToTopBar(true);
            return;
        }

        // An expired session releases the lock and clears any modal, without restoring the steal
        // screen.
        if (stealResponse.ErrorCode == ErrorCodeType.SessionExpired)
        {
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
            JellyServiceLocator.InputManager.ClearModal();
            return;
        }

        // An invalid response releases the InitiateSteal input lock and returns.
        if (!stealResponse.IsValid)
        {
            Debugger.Log("Invalid steal request", Debugger.LogLevelType.Error);
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
            return; 
        }

        // Get player identity
        var identity = stealResponse.IslandIdentities[_stealIslandIndex];
        // The player found TalviVo when the chosen index matches the index the server marks.
        var foundTalviVo = _stealIslandIndex == stealResponse.TalviVoIndex;
        
        // log
        JellyServiceLocator.TraceLogManager.WriteEntry("Stole amount:    " + stealResponse.StolenAmount +
            " Found TalviVo?     " + foundTalviVo +
            ", Victim name:    " + identity.Name + ",    fbid: " + identity.FBID + ",   updated cash: " + CkmClient.LatestPlayerImage.Cash);
        
        AnalyticsManager.AddEarnings(stealResponse.StolenAmount, false);

        Assets.Scripts.Managers.OpenGraph.PostIslandSteal(foundTalviVo, JellyServiceLocator.PirateKingsFacebook.FirstName, stealResponse.StolenAmount, identity.Name);
        // Logging, analytics and the social post happen before the reveal animation starts.
        StartCoroutine(ShowStealResult(stealResponse));
    }

    public IEnumerator ShowStealResult(StealResponse stealResponse)
    {
        // The steal buttons finish hiding before anything is revealed.
        yield return StartCoroutine(GUIManager.Instance.HideStealButtons(_stealIslandIndex));
        var foundTalviVo = _stealIslandIndex == stealResponse.TalviVoIndex;

        var islandIdentity = stealResponse.IslandIdentities[_stealIslandIndex];
        // The victim counts as a friend when their secret key matches a known friend, and this
        // feeds analytics.
        var localPlayer = JellyServiceLocator.FriendsManager.GetFriendBySecretKey(islandIdentity.SecretKey);
        var isFriend = localPlayer != null;
 
        // Clear stored attack or steal message from local memory
        LoginResponseContainer.LoginResponse.StoredAttackOrSteal = null;

        // Log analytics
        AnalyticsManager.LogStealEnded(_stealIslandIndex + 1,
                                       StealIslands[_stealIslandIndex].IslandObject.Level, 
                                       foundTalviVo, 
                                       GameManager.Instance.StealForcedAfterDisconnection,
                                       stealResponse.StolenAmount,
                                       isFriend,
                                       stealResponse.PublicID,
                                       _previousTalviVoCash);
 
        // Reveals the avatars of the islands not chosen, 0.2 seconds apart, marking whichever one
        // held TalviVo.
        for (var i = 0; i < StealIslands.Length; i++)
        {
            if (i == _stealIslandIndex)
            {
                continue;
            }

            var otherIdentity = stealResponse.IslandIdentities[i];
            StealIslands[i].ShowAvatar(
                            otherIdentity, 
                            i == stealResponse.TalviVoIndex,
                            true);
            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < StealIslands.Length; i++)
        {
            if (i == _stealIslandIndex)
            {
                continue;
            }
            // Amounts use the "N0" format: no decimals, with group separators depending on the
            // current culture.
            StealIslands[i].Cash.Show(i, stealResponse.CashAmounts[i].ToString("N0"));

            yield return new WaitForSeconds(0.1f);
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StealCashBounce);
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(1.25f);

        AudioManager.Instance.PlayFX(foundTalviVo
            ? AudioManager.SoundFXType.StealRevealTalviVo
            : AudioManager.SoundFXType.StealRevealNormal);
        yield return new WaitForSeconds(0.75f);

        // Move the other islands away and zoom in on the stolen island
        for (int i = 0; i < StealIslands.Length; i++)
        {
            if (i == _stealIslandIndex)
            {
                continue;
            }
            var otherIsland = StealIslands[i];
            otherIsland.HideAvatar();
            otherIsland.MoveIsland(false);
        }

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.Transition);
        CameraManager.Instance.ZoomEnemyIsland(_stealIslandIndex, false);
        // Waits for the zoom-in before the stolen cash appears.
        yield return new WaitForSeconds(CameraManager.Instance.GetZoomEnemyIslandTime(_stealIslandIndex));

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StealCashBounce);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StealCashExplode);

        StealIslands[_stealIslandIndex].Cash.Show(_stealIslandIndex, stealResponse.StolenAmount.ToString("N0"));
        StealIslands[_stealIslandIndex].PlayStealAnimation(foundTalviVo);

        GUIManager.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash, true);
        
        AchievementManager.OnSteal(stealResponse.StolenAmount, foundTalviVo);
        AchievementManager.OnCashGain(stealResponse.StolenAmount);

        // When TalviVo was found, the sequence waits for its panel to fade in before showing the
        // victim's avatar.
        if (foundTalviVo)
        {
            yield return GUIManager.Instance.FadeInFoundTalviVo();
        }
        
        // The island's world position is converted to GUI space, then shifted 30 left and 230 up
        // with depth 30 to place the avatar.
        var stealIslandScreenPosition = CameraManager.WorldPointToGUIPoint(StealIslands[_stealIslandIndex].transform.position);
        stealIslandScreenPosition.x += -30;
        stealIslandScreenPosition.y += 230;
        stealIslandScreenPosition.z = 30;

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.FoundTalviVo);
        StealIslands[_stealIslandIndex].ShowAvatar(
                stealResponse.IslandIdentities[_stealIslandIndex], 
                foundTalviVo, 
                false, 
                stealIslandScreenPosition);

        // The lock is released before the popup so the player can dismiss it. The popup's flag is
        // true only when TalviVo was found and the amount is below the earlier TalviVo cash.
        JellyServiceLocator.InputManager.UnlockInput(_inputLock);
        ActionPopupManager.Instance.ShowSteal(
                    stealResponse.IslandIdentities[_stealIslandIndex],
                    stealResponse.StolenAmount,
                    (foundTalviVo && stealResponse.StolenAmount < _previousTalviVoCash),
                    ActionPopupManager.ActionQueue.ActionQueueType.Steal,
                    OnHidActionPopup);
    }

    /// <summary>
    /// Gets the price of the item to add / upgrade
    /// </summary>
    /// <returns>The item price.</returns>
    /// <param name="type">Item type</param>
    /// <param name="itemLevel">Item Level</param>
    public static int GetItemPrice(int islandLevel, IslandItemType type, int itemLevel)
    {
        // Without a server price list, an error is logged and the item costs 0.
        if(_islandShopPrices == null)
        {
            Debug.LogError("Island shop prices is null!!");
            return 0;
        }

        // The item type's integer value indexes both the BasePrices and PriceSteps arrays.
        var typeInt = (int)type;
        var basePrice = _islandShopPrices.BasePrices[typeInt];
        var step = _islandShopPrices.PriceSteps[typeInt];

        // Level 1 costs the base price, and each level above adds one step of the base. With base
        // 250 and step 0.3, level 2 gives 325, which rounds down to 300.
        var fValue = basePrice * (1 + step * (itemLevel - 1));
        var nValue = (int)System.Math.Round(fValue);
        return RoundInt(nValue, 100); 
    }

    /// <summary>
    /// Rounds the int. means "13" with result: "10" and "235" with result: "200"
    /// </summary>
    /// <returns>The new round int.</returns>
    /// <param name="value">Value of the int to round.</param>
    /// <param name="roundAmount">The amount to round to.</param>
    private static int RoundInt(int value, int roundAmount = 100)
    {
        // The remainder is subtracted, so positive values round down to a multiple of roundAmount
        // and anything below 100 becomes 0.
        var reminder = value % roundAmount;
        return value - reminder;
    }

    #region Sea Level

    /// <summary>
    /// Sets the sea level.
    /// </summary>
    /// <param name="isLower">If set to <c>true</c> is lower.</param>
    public void SetSeaLevel(bool isLower)
    {
        // Lowering tweens the value from 0 to 1 over one second, sinking the sea and the island by
        // half a unit. Raising tweens it back from 1 to 0.
        if (isLower)
        {
            _seaLevelValueTween.Play(0f,
                                     1.0f,
                                     1.0f,
                                     Easing.EaseType.TweenRunningHome,
                                     0);
        }
        else
        {
            _seaLevelValueTween.Play(1.0f,
                                     0.0f,
                                     1.0f,
                                     Easing.EaseType.TweenRunningHome,
                                     0);
        }
    }

    #endregion

    /// <summary>
    /// Clears the steal islands textures
    /// </summary>
    public void DisableStealIslands()
    {
        // The container is deactivated and its textures are cleared first, so UnloadUnusedAssets
        // can free them.
        StealIslandContainer.SetActive(false);
        foreach (var stealIsland in StealIslands)
        {
            stealIsland.ClearTextures();
        }
        Resources.UnloadUnusedAssets();
    }

    public void DisableViewIsland()
    {
        // Turns off the shield's renderer, deactivates the attack island and clears its textures.
        JellySingletonHolder<IslandManager, IslandManager>.Instance.AttackIsland.Shield.ShieldObject.GetComponent<Renderer>().enabled = false;
        this.AttackIsland.gameObject.SetActive(false);
        AttackIsland.ClearTextures(); 
    }

    /// <summary>
    /// Sets the visibility of the game world
    /// </summary>
    public void ShowGameWorld()
    {
        // Reactivates both island containers and the camera object.
        PlayerIslandContainer.SetActive(true);
        ViewIslandContainer.SetActive(true);
        CameraManager.Instance.gameObject.SetActive(true);
    }

    #region Properties

    /// <summary>
    /// Each access fetches the client from the service locator instead of keeping a stored
    /// reference.
    /// </summary>
    private CKMClient CkmClient
    {
        get { return JellyServiceLocator.CkmClient; }
    }

    #endregion
}
