/*
 * Runs the chest reward sequence shown when an island is finished. ShowChest activates and rewinds
 * the chest. AutoOpenChest makes the chest the only modal object and opens it after AutoOpenTime
 * unless a tap comes first, and OpenChest locks input, plays the chest sequence and schedules the
 * spin-wheel animation. The sequence then syncs the player's spins from the client image, plays
 * any queued wheel switch, restores the menus, hides the chest and unlocks input, then shows
 * either the rating popup or the navigation buttons before deactivating.
 */
using MideRel;
using System.Collections;
using Smackware.Promises;
using UnityEngine;
using PirateKings.Input;

[RequireComponent(typeof(BoxCollider))]
public class FinishIslandTreasure : JellySingleton<FinishIslandTreasure, FinishIslandTreasure>, ITouchable
{
	public GameObject ChestContainer;
	public SpinAnimation SpinAnimation;
	public ParticleSystem DisappearFx;
	public float SpinSoundDelay = 0f;

    public float AutoOpenTime = 2f;
    [HideInInspector]
    public bool IsPlaying = false;

    private InputLockObject _inputLock;

    public override void Init()
	{
		// Starts hidden; ShowChest must run before the chest can be touched or opened.
		SpinAnimation.gameObject.SetActive(false);
	    gameObject.SetActive(false);
    }

	/*
	 * ITouchable implementation
	 */
	public void OnTouch()
	{
	}

	public void OnRelease()
	{
		OpenChest();
	}

	public void OpenChest()
	{
        // Cancels a pending auto-open so a tap before AutoOpenTime does not open the chest twice.
        // Invoke and CancelInvoke find methods by name, so renaming OpenChest, PlaySoundEffect or
        // FinishSequence breaks these calls without a compile error.
        CancelInvoke("OpenChest");
		SpinAnimation.gameObject.SetActive(true);

	    JellyServiceLocator.InputManager.ClearModal();
        
	    // The lock is kept in _inputLock and released only near the end of the post-wheel
	    // coroutine.
	    _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, this.name, "Open chest finish island"));

        JellySingletonHolder<TreasureChestSequence, TreasureChestSequence>.Instance.Sequence.Play();

	    Invoke("PlaySoundEffect", 2f);
        Invoke("FinishSequence", 3f);
    }

    private void PlaySoundEffect()
    {
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.ShopItemBuiltStar);
    }

    private void FinishSequence()
	{
	    StartCoroutine(FinishSequenceEnumerator());
    }

	IEnumerator FinishSequenceEnumerator()
	{
        StartCoroutine(SpinAnimation.Play());

		yield return new WaitForSeconds(SpinSoundDelay);

		JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelWinSpins);

		// Waiting for the remainder makes the two waits add up to the spin animation length.
		yield return new WaitForSeconds(SpinAnimation.GetAnimationLength() - SpinSoundDelay);

		CKMClient ckmClient = JellyServiceLocator.CkmClient;
		// Spins are copied from the client's latest player image before the bar is refreshed to
		// match.
		JellySingletonHolder<GameManager, GameManager>.Instance.Spins = ckmClient.LatestPlayerImage.Spins;
		JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(JellySingletonHolder<GameManager, GameManager>.Instance.Spins);
		JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.SpinBarFill);

		yield return new WaitForSeconds(1.5f);

		FinishSequenceEnumeratorPostWheelSwitch();
	}
	
    private void FinishSequenceEnumeratorPostWheelSwitch() 
	{
		StartCoroutine(FinishSequenceEnumeratorPostWheelSwitchCoro());
	}

	IEnumerator FinishSequenceEnumeratorPostWheelSwitchCoro()
	{
		if(JellySingletonHolder<IWheel, Wheel>.Instance.HasQueuedWheelSwitch)
		{
			bool doneWheelSwitch = false;
			Promise switchAnimationPromise = JellySingletonHolder<IWheel, Wheel>.Instance.PlayQueuedWheelSwitchAnimation();
			switchAnimationPromise.WhenAnyResult(() => { doneWheelSwitch = true; });
            // Polls once per frame until the promise settles, whether it succeeds or fails.
            while(!doneWheelSwitch) { yield return null; }
		}

		bool needToStartMyIslandsTutorial = JellySingletonHolder<CompletedIslandsTutorial, CompletedIslandsTutorial>.Instance.TryStartingIslandsTutorial();
	    if (!needToStartMyIslandsTutorial)
	    {
	        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSideMenu();
	    }
        
	    JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTopRightMenu();
		JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.ResetFlagPosition();

        DisappearFx.Play(true);
        yield return new WaitForSeconds(0.3f);
        
	    ChestContainer.SetActive(false);
        JellySingletonHolder<TreasureChestSequence, TreasureChestSequence>.Instance.Sequence.Stop();
        JellySingletonHolder<TreasureChestSequence, TreasureChestSequence>.Instance.Sequence.RunningTime = 0f;
        
        yield return new WaitForSeconds(0.5f);

        JellyServiceLocator.InputManager.UnlockInput(_inputLock);

		int featuredMaximumIslandsBeforeRatingPopup = LoginResponseContainer.LoginResponse.Variables.rate_us_popup_level;
		int completedIslandUnlockLevel = JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.LockLevel;
		// The rating popup needs rate_us_popup_level to differ from LockLevel + 1 and to equal the
		// island's current level. With 3, LockLevel 1 and level 3 it shows; with LockLevel 2 it
		// does not, and the navigation buttons show instead.
		bool shouldShowRatingPopup = (featuredMaximumIslandsBeforeRatingPopup != completedIslandUnlockLevel + 1);
		shouldShowRatingPopup = shouldShowRatingPopup && (JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.CurrentLevel == featuredMaximumIslandsBeforeRatingPopup);

        if (shouldShowRatingPopup)
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowMessagePopup(MessagePopup.PopupType.Rating, false, PopupTrigger.Island2Reached);
        }
        else
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowNavigationButtons(false);
        }
        
	    gameObject.SetActive(false);
		IsPlaying = false;
    }
	
	public void ShowChest()
	{
		gameObject.SetActive(true);
	    ChestContainer.SetActive(true);
        JellySingletonHolder<TreasureChestSequence, TreasureChestSequence>.Instance.Sequence.Stop();
        JellySingletonHolder<TreasureChestSequence, TreasureChestSequence>.Instance.Sequence.RunningTime = 0f;
    }

	public void AutoOpenChest()
	{
		Invoke("OpenChest", AutoOpenTime);

		// Only this object stays touchable while waiting; OpenChest clears the modal.
		JellyServiceLocator.InputManager.SetModal(new[] {gameObject});
    }
}
