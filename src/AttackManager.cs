/*
 * Runs the attack turn that follows a wheel spin: it shows the target island, aims and fires the
 * cannon at a chosen item, animates either a hit or a shield block, and then returns to the wheel.
 * BeginAttackSequence loads the island and shows the cannon. CannonAnimations.OnShowComplete then
 * chains LoadCannon, the Attack transition and FinishAttackBeginSequence, which waits for the
 * island to load and then shows the attack buttons. Attack sends the request through CkmClient and
 * polls _attackResponse, which OnAttackCallback fills in. Closing the result popup calls
 * ReturnToWheel. Each phase releases the lock held in _inputLock and takes a new one, so only the
 * latest lock is tracked.
 */
using System;
using System.Collections;
using Assets.Scripts.Managers;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Input;
using UnityEngine;

public class AttackManager : JellySingleton<AttackManager, AttackManager>
{
    /// <summary>
    /// Starts as null until OnAttackCallback stores a reply, and Attack polls it. It is cleared
    /// when a sequence begins, after a connection failure, after an island change and when the
    /// result popup closes, so a stale reply never ends a new attack.
    /// </summary>
    private AttackResponse _attackResponse;
    /// <summary>
    /// The target that Attack uses, set through SetNewTarget.
    /// </summary>
    private SimplePlayer _currentTarget;
    /// <summary>
    /// Passed unchanged to AnalyticsManager.LogAttackEnded.
    /// </summary>
    private bool _forcedAfterDisconnection;
    /// <summary>
    /// True when the random target's island compares equal to the player's own island. It is read
    /// only by the random-attack achievement call.
    /// </summary>
    private bool _isTargetHasTheSameIsland;

    /// <summary>
    /// A single lock handle. Each phase unlocks it before it locks again, so the previous phase's
    /// lock is not left behind.
    /// </summary>
    private InputLockObject _inputLock;
    /// <summary>
    /// The cannon clip; half of its length is used as the moment the ball leaves the barrel.
    /// </summary>
    private const string SHOOT_ANIMATION = "Fire";
    /// <summary>
    /// These fixed amounts go to AnalyticsManager.AddEarnings on a hit or a block, independent of
    /// the GoldGained value in the response.
    /// </summary>
    private const int ATTACK_HIT_GOLD_REWORD = 300000;
    private const int ATTACK_BLOCK_GOLD_REWORD = 100000;


    private void Start()
    {
        // This subscription is what carries the flow on after ShowCannon in BeginAttackSequence;
        // without it the cannon never loads or transitions.
        JellySingletonHolder<CannonAnimations, CannonAnimations>.Instance.OnShowComplete += OnCannonShowComplete;
    }

    /// <summary>
    /// After player spins the wheel, this method is called as transition to the attack state
    /// </summary>
    public void BeginAttackSequence(SpinWheelResponse result, bool forcedAfterDisconnection)
    {
        // The island is activated before the data is checked. If the data is missing, the method
        // only logs, shows a server error popup and returns, without locking input or showing the
        // cannon.
        IslandManager.Instance.AttackIsland.gameObject.SetActive(true);
        if (result.RandomAttackIsland == null || result.RandomAttackTarget == null)
        {
            Debug.LogError("Island is null", gameObject);
            GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ServerError, false);
            return;
        }

        JellySingletonHolder<IslandManager, IslandManager>.Instance.AttackIsland.Type = Island.IslandType.AttackIsland;
        // Both flags are reset so FinishAttackBeginSequence waits for this island's load rather
        // than seeing a previous island's state.
        Services.OtherPlayerIslandManager.DidReachIslandView = Services.OtherPlayerIslandManager.ViewIslandLoaded = false;
        StartCoroutine(Services.OtherPlayerIslandManager.ChangeIslandState(true));
        _forcedAfterDisconnection = forcedAfterDisconnection;
        // Clears any earlier reply so the polling loop in Attack only reacts to the response for
        // this attack.
        _attackResponse = null;

        IslandManager.Instance.AttackIsland.Shield.HideShield();
        // Input stays fully locked (mode None) until FinishAttackBeginSequence has loaded the
        // island and shown the buttons.
        _inputLock = Services.InputManager.LockInput(new InputLockRequest(PirateKings.Input.InputMode.None, name, "Begin Attack Sequence"));

        Services.OtherPlayerIslandManager.CurrentPlayer = result.RandomAttackTarget;
        Services.OtherPlayerIslandManager.RandomIsland = result.RandomAttackIsland;
        _isTargetHasTheSameIsland = result.RandomAttackIsland.CompareTo(JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.IslandObject) == 0;
        // Items load as a coroutine, with OtherPlayerIslandManager.OnLoadedIslandItems as its
        // completion callback.
        StartCoroutine(JellySingletonHolder<IslandManager, IslandManager>.Instance.AttackIsland.SetItems(result.RandomAttackIsland, Services.OtherPlayerIslandManager.OnLoadedIslandItems));
        Services.GameplayEventBus.ReportAttackSequenceStarted(result.RandomAttackTarget.PirateAvatar);

        var pirate = Services.PirateAvatarsInventory[result.RandomAttackTarget.PirateAvatar];
        // The flag texture is applied whenever the visual data arrives; resultType is ignored.
        pirate.GetIconsVisualDataAsync((resultType, visualData) => { IslandManager.Instance.AttackIsland.SetFlag(visualData.PirateFlagTexture); });

        SetNewTarget(result.RandomAttackTarget);
        Resources.UnloadUnusedAssets();
        JellySingletonHolder<AttackMenu, AttackMenu>.Instance.UpdateRevengeList(result.RandomAttackTarget, result.RevengeList);
        JellySingletonHolder<IWheel, Wheel>.Instance.SetButtonVisibility(false);
        // When ShowCannon completes it raises OnShowComplete, which leads to OnCannonShowComplete
        // and LoadCannon.
        StartCoroutine(JellySingletonHolder<CannonAnimations, CannonAnimations>.Instance.ShowCannon());
    }

    private void OnCannonShowComplete()
    {
        StartCoroutine(LoadCannon());
    }

    private IEnumerator LoadCannon()
    {
        JellySingletonHolder<CannonAnimations, CannonAnimations>.Instance.PlayCannonLoad();
        // The 0.3 second pause lets the load animation play before the camera transition starts.
        yield return new WaitForSeconds(0.3f);
        StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.Attack, Callback: OnReachedEnemyIsland));
    }

    /// <summary>
    /// After reaching enemy island, this method is called
    /// </summary>
    private void OnReachedEnemyIsland()
    {
        StartCoroutine(FinishAttackBeginSequence());
    }

    /// <summary>
    /// After reacing enemy island and it is ready to show, we ender attack state 
    /// </summary>
    private IEnumerator FinishAttackBeginSequence()
    {
        // The loop below checks ViewIslandLoaded once per frame and shows load progress, so the
        // attack controls appear only after the island is ready.
        Services.OtherPlayerIslandManager.DidReachIslandView = true;
        // The icon is placed 4 world units above the cannon and converted to GUI coordinates.
        LoadingIcon.Instance.Show(CameraManager.WorldPointToGUIPoint(CannonAnimations.Instance.transform.position + Vector3.up * 4));
        while (!Services.OtherPlayerIslandManager.ViewIslandLoaded)
        {
            LoadingIcon.Instance.ShowPercent(JellySingletonHolder<IslandManager, IslandManager>.Instance.AttackIsland.GetIslandLoadProgress());
            yield return new WaitForEndOfFrame();
        }
        LoadingIcon.Instance.Hide();
        StartCoroutine(JellySingletonHolder<AttackButtons, AttackButtons>.Instance.SetAttackButtonsVisibility(true));
        Services.InputManager.UnlockInput(_inputLock);
        // The full lock is replaced with GuiOnly so the player can pick a target or an item
        // through the GUI.
        _inputLock = Services.InputManager.LockInput(new InputLockRequest(PirateKings.Input.InputMode.GuiOnly, name, "User chooses target"));
    }

    /// <summary>
    /// Called when player choose different target to attack
    /// </summary>
    public void SetNewTarget(SimplePlayer target)
    {
        // Called from BeginAttackSequence with the random target and when the player picks another
        // target; only the stored target is used when firing.
        JellySingletonHolder<AttackMenu, AttackMenu>.Instance.ShowTarget(target);
        _currentTarget = target;
        TraceLogSetNewTarget(target);
    }

    /// <summary>
    /// called when strikes target item
    /// </summary>
    public IEnumerator Attack(IslandItemType targetItem)
    {
        // Input is fully locked while the shot and its reply are in progress.
        Services.InputManager.UnlockInput(_inputLock);
        _inputLock = Services.InputManager.LockInput(new InputLockRequest(PirateKings.Input.InputMode.None, name, "Cannon attack"));
        SimplePlayer.SimplePlayerType simple;
        // A friend match by FBID overrides PlayerType, so a random or revenge target who is a
        // friend is attacked through AttackFriend with the SecretKey.
        if (Services.PirateKingsFacebook.IsFriend(_currentTarget.FBID.ToString()))
        {
            simple = SimplePlayer.SimplePlayerType.Friend;
        }
        else
        {
            simple = _currentTarget.PlayerType;
        }
        switch (simple)
        {
            case SimplePlayer.SimplePlayerType.Random:
                CkmClient.AttackRandom(targetItem, OnAttackCallback);
                // Only random attacks report the same-island flag to achievements.
                AchievementManager.OnAttackRandom(_isTargetHasTheSameIsland);
                break;
            case SimplePlayer.SimplePlayerType.Friend:
                CkmClient.AttackFriend(_currentTarget.SecretKey, targetItem, OnAttackCallback);
                break;
            case SimplePlayer.SimplePlayerType.Revenge:
                CkmClient.AttackRevenge(Services.OtherPlayerIslandManager.RevengeIndex, targetItem, OnAttackCallback);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        Services.TraceLogManager.WriteEntry("Attacking: " + targetItem);
        StartCoroutine(JellySingletonHolder<AttackButtons, AttackButtons>.Instance.SetAttackButtonsVisibility(false));
        var island = IslandManager.Instance.AttackIsland;
        var itemContainer = island[targetItem];
        var target = itemContainer.Sprite.transform;
        CannonAnimations cannon = JellySingletonHolder<CannonAnimations, CannonAnimations>.Instance;
        var ball = cannon.CannonBall;
        var camera = Camera.main.transform;
        var cameraForward = camera.forward;
        var hitVec = target.position - camera.position;
        var angle = Vector3.Angle(hitVec, cameraForward);
        // Example: a 2 second Fire clip gives a hit time of 1 second, which is used both as the
        // tween delay and as the wait before the shoot sound.
        var itemHitTime = cannon.GetComponent<Animation>()[SHOOT_ANIMATION].length * 0.5f;
        JellySingletonHolder<AudioManager, AudioManager>.Instance.StopFXLoop();
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.AttackSparksBlowOut);
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonRotate);
        var htTween = new Hashtable();
        htTween["islocal"] = true;
        htTween["time"] = 0.5f;
        // Pitch is 30 and yaw is 180 plus or minus the angle. The sign is plus when the normalized
        // hit vector's x exceeds the camera forward's x; for example, an angle of 20 with the
        // target further along x gives a yaw of 200.
        htTween["rotation"] = new Vector3(30, 180 + (angle * (hitVec.normalized.x > cameraForward.x ? 1 : -1)), 0);
        iTween.RotateTo(cannon.gameObject, htTween);
        // The wait matches the 0.5 second rotation tween.
        yield return new WaitForSeconds(0.5f);
        // Loops once per frame until a reply is stored. A null reply from OnAttackCallback leaves
        // the field null, so the loop keeps waiting. A connection failure resets the cannon, shows
        // the buttons again, takes a GuiOnly lock and exits so the player can retry.
        while (true)
        {
            if (_attackResponse != null)
            {
                if (!_attackResponse.IsConnectionFailure)
                    break;
                _attackResponse = null;
                yield return StartCoroutine(ResetCannonRoation());
                yield return StartCoroutine(JellySingletonHolder<AttackButtons, AttackButtons>.Instance.SetAttackButtonsVisibility(true));
                Services.InputManager.UnlockInput(_inputLock);
                _inputLock = Services.InputManager.LockInput(new InputLockRequest(PirateKings.Input.InputMode.GuiOnly, name, "Connection Failure"));
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
        // On an expired session, the method only switches to GuiOnly and clears the modal; the
        // reply is kept and there is no return to the wheel from here.
        if (_attackResponse.ErrorCode == ErrorCodeType.SessionExpired)
        {
            Services.InputManager.UnlockInput(_inputLock);
            _inputLock = Services.InputManager.LockInput(new InputLockRequest(PirateKings.Input.InputMode.GuiOnly, name, "Session Expired"));
            Services.InputManager.ClearModal();
        }
        else if (_attackResponse.UpdatedVictimIsland != null)
        {
            // Input is unlocked without taking a new lock, and the target is chosen again on the
            // updated victim island.
            Services.InputManager.UnlockInput(_inputLock);
            StartCoroutine(Services.OtherPlayerIslandManager.ChooseNewTargetCoroutine(_currentTarget, Services.OtherPlayerIslandManager.RevengeIndex, true, _attackResponse.UpdatedVictimIsland));
            StartCoroutine(GUIManager.Instance.SimpleTextPopup.Show(SimpleTextPopup.MessageTextType.AttackIslandChanged));
            StartCoroutine(ResetCannonRoation());
            _attackResponse = null;
        }
        else
        {
            Assets.Scripts.Managers.OpenGraph.PostIslandAttack(island.IslandObject.Level, targetItem, Services.PirateKingsFacebook.FirstName, _attackResponse.Result, _currentTarget.Name);
            // Clears the stored attack-or-steal entry once the result is accepted.
            LoginResponseContainer.LoginResponse.StoredAttackOrSteal = null;
            AnalyticsManager.LogAttackEnded(_currentTarget, _attackResponse.Result,
                island.IslandObject.Level, targetItem, itemContainer.Level,
                ItemContainerBase.GetItemName(itemContainer.ItemType, itemContainer.Level, itemContainer.CurrentState == ItemContainerBase.ItemState.Damaged),
                _forcedAfterDisconnection, _attackResponse.PublicID);
            TopMenu.Instance.UnpinTop();
            AchievementManager.OnCashGain(_attackResponse.GoldGained);
            // Every non-shield result follows a path of the ball position, the midpoint raised by
            // CannonBallCurveHeight, and the target. The delay of itemHitTime lines the launch up
            // with the middle of the Fire clip.
            ball.SetActive(true);
            if (_attackResponse.Result != AttackResult.Shield)
            {
                htTween.Clear();
                var curve = new[] { ball.transform.position, Vector3.zero, target.position };
                curve[1] = Vector3.Lerp(curve[0], curve[2], 0.5f) + Vector3.up * cannon.CannonBallCurveHeight;
                htTween["path"] = curve;
                htTween["delay"] = itemHitTime;
                htTween["time"] = cannon.CannonBallFlyTime;
                htTween["easetype"] = iTween.EaseType.linear;
                iTween.MoveTo(ball, htTween);
                // Stop before Play restarts the clip if it is already running.
                cannon.GetComponent<Animation>().Stop();
                Services.AnimationsEventBus.ReportCannonballShot();
                cannon.GetComponent<Animation>().Play(SHOOT_ANIMATION);
                AnalyticsManager.AddEarnings(ATTACK_HIT_GOLD_REWORD);
                // The waits add up to itemHitTime plus CannonBallFlyTime, which is when the
                // tweened ball reaches the target, so the boom and the item change land on impact.
                yield return new WaitForSeconds(itemHitTime);
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonShoot);
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonWhistle);
                yield return new WaitForSeconds(cannon.CannonBallFlyTime);
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.AttackBoom);
                JellySingletonHolder<CameraShake, CameraShake>.Instance.Shake(0.1f, 0.008f);
                IslandManager.Instance.AttackIsland.PlayAttackAnimation(_attackResponse.Result, Vector3.zero, itemContainer.ItemType);
                JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash);
                // A damaged item keeps its level; any other hit resets it to level 0. For example,
                // a destroyed level 3 item becomes new IslandItem(true, 0) placed at the level 0
                // position.
                itemContainer.SetItem(_attackResponse.Result == AttackResult.DamagedItem ? new IslandItem(true, itemContainer.Level) : new IslandItem(true, 0),
                    Island.IslandType.AttackIsland, IslandManager.Instance.AttackIsland.GetItemPosition(targetItem, _attackResponse.Result == AttackResult.DamagedItem ? itemContainer.Level : 0));
                cannon.ResetCannonBall();
            }
            else
            {
                var shield = IslandManager.Instance.AttackIsland.Shield;

                htTween.Clear();
                var curve = new[] { ball.transform.position, Vector3.zero, target.position };
                curve[1] = Vector3.Lerp(curve[0], target.position, 0.5f) + Vector3.up * cannon.CannonBallCurveHeight;
                // The ray is cast from the arc's peak toward the target to find where the shield
                // surface sits; m_hit is only meaningful when m_Hit is true.
                var hitDir = (target.position - curve[1]).normalized;
                RaycastHit m_hit;
                var m_Hit = Physics.Raycast(curve[1], hitDir, out m_hit);
                var m_HitPos = m_hit.point;
                if (targetItem == IslandItemType.Ships)
                {
                    // For ships the impact point is raised by one unit.
                    m_HitPos.y += 1;
                }

                // The ball stops 0.5 units out along the surface normal. With no hit, it stops
                // halfway between the target and the peak.
                curve[2] = m_Hit ? m_HitPos + m_hit.normal * 0.5f : Vector3.Lerp(target.position, curve[1], 0.5f);
                htTween.Add("path", curve);
                htTween.Add("delay", itemHitTime);
                // The flight lasts 0.75 of the normal time. The waits of 0.5 (shield fade-in) and
                // 0.25 (crack) after launch add up to that, so the crack plays on arrival.
                htTween.Add("time", cannon.CannonBallFlyTime * 0.75f);
                htTween.Add("easetype", iTween.EaseType.linear);
                iTween.MoveTo(ball, htTween);
                AnalyticsManager.AddEarnings(ATTACK_BLOCK_GOLD_REWORD);
                Services.AnimationsEventBus.ReportCannonballShot();
                cannon.GetComponent<Animation>().Play(SHOOT_ANIMATION);
                yield return new WaitForSeconds(itemHitTime);
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonShoot);
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonWhistle);
                yield return new WaitForSeconds(cannon.CannonBallFlyTime * 0.5f);
                StartCoroutine(shield.FadeShield(true));
                yield return new WaitForSeconds(cannon.CannonBallFlyTime * 0.25f);
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.AttackShieldCrack);
                if (m_Hit)
                {
                    shield.GlassShatters.transform.position = m_HitPos;
                    shield.Cracks.transform.position = m_HitPos;
                    // The cracks are turned to face along the surface normal at the impact point.
                    shield.Cracks.transform.forward = m_hit.normal;
                }
                else
                {
                    shield.GlassShatters.transform.position = curve[2];
                    shield.Cracks.transform.position = curve[2];
                }
                shield.GlassShatters.Play();
                shield.Cracks.SetActive(true);
                var ballCurve = new Vector3[3];
                ballCurve[0] = curve[2];
                // The rebound lands at ground height (y of 0), 10 units back toward the camera,
                // with a peak at 0.7 of the normal curve height.
                ballCurve[2] = new Vector3(curve[2].x, 0, curve[2].z) + cameraForward * -10;
                ballCurve[1] = Vector3.Lerp(curve[2], ballCurve[2], 0.5f) + Vector3.up * cannon.CannonBallCurveHeight * 0.7f;
                htTween["easetype"] = iTween.EaseType.linear;
                // The delay is zeroed because the rebound starts right at impact.
                htTween["delay"] = 0;
                htTween["path"] = ballCurve;
                htTween["time"] = cannon.CannonBallFlyTime * 0.5f;
                iTween.MoveTo(ball, htTween);
                // A block animates at the impact point rather than at the item, and Animals is
                // passed as the item type.
                IslandManager.Instance.AttackIsland.PlayAttackAnimation(_attackResponse.Result, m_Hit ? m_HitPos : curve[2], IslandItemType.Animals);
                JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash);
                yield return new WaitForSeconds(cannon.CannonBallFlyTime * 0.5f);
                // The splash plays at the rebound's end point once its half fly time has passed.
                JellySingletonHolder<WaterSplash, WaterSplash>.Instance.Play(ballCurve[2]);
                cannon.ResetCannonBall();
                yield return new WaitForSeconds(1);
                GUIManager.Instance.ShowDefenseShield();
            }
            ProccessAchievements(island);
            yield return new WaitForSeconds(0.5f);
            // The cannon rotation is reset before input is handed to the result popup.
            yield return StartCoroutine(ResetCannonRoation());
            Services.InputManager.UnlockInput(_inputLock);
            _inputLock = Services.InputManager.LockInput(new InputLockRequest(PirateKings.Input.InputMode.GuiOnly, name, "Attack finished"));
            JellySingletonHolder<IslandManager, IslandManager>.Instance.AttackIsland.ShowAvatar(_currentTarget, false);
            if (_attackResponse.Result == AttackResult.Shield)
            {
                // Both popups call OnResultPopupClosed, which needs _attackResponse to still be
                // set. "N0" formats the gold with group separators by the current culture, for
                // example 300,000.
                JellySingletonHolder<ActionPopupManager, ActionPopupManager>.Instance.ShowAttackBlocked(_currentTarget, _attackResponse.GoldGained.ToString("N0"), ActionPopupManager.ActionQueue.ActionQueueType.AttackBlocked, OnResultPopupClosed);
            }
            else
            {
                JellySingletonHolder<ActionPopupManager, ActionPopupManager>.Instance.ShowAttack(_currentTarget, IslandItemNameConverter.GetItemName(targetItem), _attackResponse.Result == AttackResult.DestroyedItem,
                    _attackResponse.GoldGained.ToString("N0"), ActionPopupManager.ActionQueue.ActionQueueType.Attack, OnResultPopupClosed);
            }
        }
    }

    /// <summary>
    /// Acheivements related to attack
    /// </summary>
    private void ProccessAchievements(Island victimIsland)
    {
        var success = _attackResponse.Result != AttackResult.Shield;
        var emptyIsland = !victimIsland.HasItems;
        // True when the target's avatar string matches the player's own avatar, ignoring case.
        var targetIsFriend = _currentTarget.PirateAvatar.Equals(GameManager.Instance.PlayerMetadata.PirateAvatar, StringComparison.InvariantCultureIgnoreCase);

        AchievementManager.OnAttack(success, emptyIsland, targetIsFriend);
    }

    /// <summary>
    /// Rotates the cannon back to a local rotation of (0, 180, 0), from which Attack's aim is
    /// measured; the 0.5 second wait matches the tween.
    /// </summary>
    private IEnumerator ResetCannonRoation()
    {
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonRotate);

        var htTween = new Hashtable();
        htTween["islocal"] = true;
        htTween["time"] = 0.5f;
        htTween["rotation"] = new Vector3(0, 180, 0);
        iTween.RotateTo(JellySingletonHolder<CannonAnimations, CannonAnimations>.Instance.gameObject, htTween);
        yield return new WaitForSeconds(0.5f);
    }
    #region Attack callback

    /// <summary>
    /// result of attacking player
    /// </summary>
    private void OnResultPopupClosed()
    {
        // The shield faded in during a block is faded out again here.
        if (_attackResponse.Result == AttackResult.Shield)
        {
            StartCoroutine(IslandManager.Instance.AttackIsland.Shield.FadeShield(false));
        }
        _attackResponse = null;
        JellySingletonHolder<IslandManager, IslandManager>.Instance.AttackIsland.HideAvatar();
        Services.InputManager.UnlockInput(_inputLock);
        // ReturnToWheel releases whatever _inputLock holds, so the lock taken here is released
        // there straight away.
        _inputLock = Services.InputManager.LockInput(new InputLockRequest(PirateKings.Input.InputMode.None, name, "Result Popup Closed"));
        ReturnToWheel();
    }

    /// <summary>
    /// Transition back to Wheel Screen
    /// </summary>
    public void ReturnToWheel()
    {
        // The field keeps the released handle afterwards; the next phase unlocks it again before
        // it locks.
        Services.InputManager.UnlockInput(_inputLock);
        StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.Wheel));
        JellySingletonHolder<IWheel, Wheel>.Instance.SetButtonVisibility(true);
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.AttackReturn);
        // This reverses the AttackIsland type that BeginAttackSequence set.
        JellySingletonHolder<IslandManager, IslandManager>.Instance.AttackIsland.Type = Island.IslandType.ViewIsland;
    }

    /// <summary>
    /// Called after server responds with attack reward
    /// </summary>
    private void OnAttackCallback(AttackResponse attackResponse)
    {
        // The reply is stored before the checks. A reply with a null PlayerState is still handled
        // by Attack; only the trace entry is skipped.
        _attackResponse = attackResponse;
        if (attackResponse == null)
        {
            Debugger.Log("attackResponse is null!", Debugger.LogLevelType.Error);
            return;
        }

        if (attackResponse.PlayerState == null)
        {
            Debugger.Log("attackResponse.PlayerState is null!", Debugger.LogLevelType.Error);
            return;
        }

        Services.TraceLogManager.WriteEntry(
                    "Attack complete:    gained gold: " + attackResponse.GoldGained +
                    ",    new amount: " + attackResponse.PlayerState.Cash);
    }
    #endregion

    #region Tracelogs

    /// <summary>
    /// There is nothing to set up here; the event subscription is done in Start.
    /// </summary>
    public override void Init()
    { }

    private static void TraceLogSetNewTarget(SimplePlayer target)
    {
        // A null target is logged as such rather than dereferenced.
        if (target != null)
        {
            Services.TraceLogManager.WriteEntry(string.Format("Change target: FBID: {0},     Name: {1},    Type: {2}", target.FBID, target.Name, target.PlayerType));
        }
        else
        {
            Services.TraceLogManager.WriteEntry("Change target: NULL target!");
        }

    }
    #endregion

    /// <summary>
    /// Reads Services.CkmClient on each access rather than caching it.
    /// </summary>
    private CKMClient CkmClient
    {
        get { return Services.CkmClient; }
    }
}
