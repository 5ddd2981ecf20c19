/*
 * Both chest flows run as coroutines and meet through signals fetched from the gameplay context.
 * In the wooden flow, RewardRecivedHandler stores the prize and starts the opening. Once the
 * opening ends, the chest is idle, and the first claim (button or background) ends the idle and
 * plays the reward. In the avatar flow, StartAvatarBoughtSequence stores the data and
 * SetReadyToOpen starts a timed reveal that picks the popup. Cancel and End clear the stored data
 * and stop the reveal.
 */
using System.Collections;
using MideRel;
using PirateKings.Assets.Game.MyPirateAvatar.AnimationSequences;
using PirateKings.Assets.Scripts.Framework.DataTypes.Treasure;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Signals.IncentiveReward;
using UnityEngine;

/// <summary>
/// Plays the reward effects over the game: the wooden chest of a watched video (chest opens, "you
/// won", then coins fly to the top bar after the claim), the avatar chest reveal, and the finish
/// island effect. The steps are timed here and report what the art's animations would report.
/// </summary>
public class FXManager : JellySingleton<FXManager, FXManager>
{
    /// <summary>
    /// The reveal waits this plus _stepSeconds: with the defaults, 3 + 0.5 = 3.5 seconds.
    /// </summary>
    private const float CHEST_OPEN_SECONDS = 3f;

    [SerializeField]
    private AvatarBoughtSequence _avatarBoughtSequence;
    [SerializeField]
    private float _stepSeconds = 0.5f;

    private ChestsTriggerController.ChestPrizeType _prizeType;
    /// <summary>
    /// True only from the end of the opening until the first accepted claim, so an early claim or a
    /// second tap does nothing.
    /// </summary>
    private bool _isChestIdle;
    /// <summary>
    /// Nothing here sets it back to false, so the claim listener is added once and kept for every
    /// later chest.
    /// </summary>
    private bool _isClaimSubscribed;
    private PirateAvatarReceiveSequenceData _sequenceData;
    private Coroutine _avatarRoutine;

    #region Wooden chest

    public void RewardRecivedHandler(ChestsTriggerController.ChestPrizeType prizeType)
    {
        // Stored so that a background tap claims the same prize as the last reward.
        _prizeType = prizeType;
        if (!_isClaimSubscribed)
        {
            _isClaimSubscribed = true;
            GetSignal<IncentiveClaimButtonClickedSignal>().AddListener(OnClaimButtonClicked);
        }
        StartCoroutine(OpenWoodenChest());
    }

    /// <summary>
    /// A tap on the background while the chest waits does what the claim button does.
    /// </summary>
    public void BackgroundClickedHandler()
    {
        // Uses the prize stored by RewardRecivedHandler and is ignored unless the chest is idle.
        OnClaimButtonClicked(_prizeType);
    }

    private IEnumerator OpenWoodenChest()
    {
        Debugger.Log("A wooden chest appears and opens");
        yield return new WaitForSeconds(_stepSeconds);
        _isChestIdle = true;
        JellyServiceLocator.GameplayEventBus.ReportIncentiveChestUiTrigger();
        GetSignal<WoodenChestIdleStartSignal>().Dispatch();
    }

    private void OnClaimButtonClicked(ChestsTriggerController.ChestPrizeType prizeType)
    {
        if (!_isChestIdle)
        {
            return;
        }
        // Cleared before the animation starts, so another click during the reward returns at the
        // check above.
        _isChestIdle = false;
        GetSignal<WoodenChestIdleEndSignal>().Dispatch();
        StartCoroutine(PlayRewardAnimation(prizeType));
    }

    private IEnumerator PlayRewardAnimation(ChestsTriggerController.ChestPrizeType prizeType)
    {
        GetSignal<ChestRewardAnimationStartedSignal>().Dispatch();
        Debugger.Log("Claimed the chest prize: " + prizeType);
        yield return new WaitForSeconds(_stepSeconds);
        // Only cash gets the extra coin-flight step: with the default step a cash prize takes 1
        // second, any other prize 0.5.
        if (prizeType == ChestsTriggerController.ChestPrizeType.Cash)
        {
            GetSignal<RewardedCoinsHitTopBarSignal>().Dispatch();
            yield return new WaitForSeconds(_stepSeconds);
        }
        GetSignal<ChestRewardAnimationEndedSignal>().Dispatch();
    }

    #endregion

    #region Avatar chest

    public void StartAvatarBoughtSequence(PirateAvatarReceiveSequenceData sequenceData)
    {
        // Read later by RevealAvatar, and checked by EndAvatarBoughtSequence to tell whether a
        // sequence is open.
        _sequenceData = sequenceData;
        Debugger.Log("A " + sequenceData.ChestType + " chest appears");
        if (_avatarBoughtSequence != null)
        {
            _avatarBoughtSequence.Appear(sequenceData);
        }
    }

    public void SaveAvatarTextureForClaim(Sprite standPose, Texture2D flagTexture)
    {
        if (_avatarBoughtSequence != null)
        {
            _avatarBoughtSequence.SaveAvatarForClaim(standPose, flagTexture);
        }
    }

    /// <summary>
    /// The chest opens on a tap or after a few seconds; then the avatar is revealed and the popup
    /// for it shown.
    /// </summary>
    public void StartAvatarBoughtSequenceSetReadyToOpenChest(Sprite standPose, Texture2D flagTexture)
    {
        if (_avatarBoughtSequence != null)
        {
            _avatarBoughtSequence.SetReadyToOpen(standPose, flagTexture);
        }
        // Stops an earlier reveal, so only one runs and _avatarRoutine refers to it.
        StopAvatarRoutine();
        // If the data was never stored or was cancelled, the reveal waits and then ends without a
        // popup.
        _avatarRoutine = StartCoroutine(RevealAvatar(_sequenceData));
    }

    private IEnumerator RevealAvatar(PirateAvatarReceiveSequenceData sequenceData)
    {
        yield return new WaitForSeconds(CHEST_OPEN_SECONDS + _stepSeconds);
        _avatarRoutine = null;
        if (sequenceData == null)
        {
            yield break;
        }
        // A duplicate that carries a DuplicateAvatarId is treated as a replacement and gets the
        // new-avatar popup. For example, IsNew false with an id takes that path, while a duplicate
        // without an id gets the duplicate popup.
        var hasReplacement = !sequenceData.IsNew && !string.IsNullOrEmpty(sequenceData.DuplicateAvatarId);
        if (hasReplacement && _avatarBoughtSequence != null)
        {
            _avatarBoughtSequence.SetAvatarForClaim();
        }
        Debugger.Log(sequenceData.IsNew
            ? "New pirate revealed: " + sequenceData.PirateAvatar
            : "Duplicate pirate revealed: " + sequenceData.PirateAvatar);
        JellyServiceLocator.AnimationsEventBus.ReportAvatarRevealAnimationFinished();
        if (sequenceData.IsNew || hasReplacement)
        {
            GUIManager.Instance.ShowNewAvatarPopup(sequenceData);
        }
        else
        {
            GUIManager.Instance.ShowDuplicateAvatarPopup(sequenceData);
        }
    }

    public void CancelAvatarBoughtSequence()
    {
        StopAvatarRoutine();
        // With the data cleared, a later EndAvatarBoughtSequence returns early and does not report
        // a hide.
        _sequenceData = null;
        if (_avatarBoughtSequence != null)
        {
            _avatarBoughtSequence.CancelSequence();
        }
    }

    /// <summary>
    /// Safe to call more than once (the popup calls it on the button and again after its fade).
    /// </summary>
    public void EndAvatarBoughtSequence()
    {
        if (_sequenceData == null)
        {
            return;
        }
        // Cleared first, so a second call returns at the check above and the hide is reported
        // once.
        _sequenceData = null;
        StopAvatarRoutine();
        if (_avatarBoughtSequence != null)
        {
            _avatarBoughtSequence.Hide();
        }
        JellyServiceLocator.AnimationsEventBus.ReportNewPirateAvatarBoughtHideAnimationFinished();
    }

    private void StopAvatarRoutine()
    {
        if (_avatarRoutine != null)
        {
            StopCoroutine(_avatarRoutine);
            _avatarRoutine = null;
        }
    }

    #endregion

    public void ShowFinishIslandFx()
    {
        var fx = FinishIslandFxObject.Instance;
        if (fx != null)
        {
            StartCoroutine(fx.Show());
        }
    }

    private static T GetSignal<T>()
    {
        // Looked up on every call; no signal is cached here.
        return JellyServiceLocator.GameplayContext.GetInstance<T>();
    }
}
