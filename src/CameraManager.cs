/*
 * Drives the scene camera's legacy Animation clips for transitions between game states, and holds
 * helper methods that show or hide other scene objects. The public Animate maps a from/to state
 * pair to a named clip, a direction and a speed. It reports the transition start to the gameplay
 * event bus, starts playback through AnimationUtil.Play and returns the playback length in seconds
 * so callers can wait on it. OnAnimationComplete is the completion callback for those clips.
 * Separate entry points handle the slot result zoom, the chest zoom, enemy island zooms and
 * tweened camera moves, and static helpers convert points between the main camera and the tk2d GUI
 * camera.
 */
using System;
using System.Collections;
using MideRel;
using UnityEngine;
using UnityEngine.UI;

public class CameraManager : JellySingleton<CameraManager, CameraManager>
{
	/// <summary>
	/// Set true by PauseSlotResultAnimation and false by PlaySlotResultAnimation, so other code can
	/// tell whether the slot result zoom is being held.
	/// </summary>
	public bool PausedZoomOnSlot { get; private set; }
	/// <summary>
	/// Invoked through AnimationComplete, which the private Animate passes to AnimationUtil.Play
	/// for every clip it starts; one shared delegate, so whoever is subscribed hears about every
	/// transition.
	/// </summary>
	public Action OnAnimationComplete;
	/// <summary>
	/// Tween driven by MoveCameraToPosition.
	/// </summary>
	public MoveTween MainCamera;

	/// <summary>
	/// Toggled by BeginAnimateIslandShop; it starts false, so the first call shows the island shop.
	/// </summary>
	private bool _isIslandShopBookmarkShowing;
	/// <summary>
	/// Toggled by BeginAnimateDailyVisibility; it starts false, so the first call passes true.
	/// </summary>
	private bool _isDailyVisible;

	/// <summary>
	/// Added to the clouds' current movement values by SpeedUpClouds; BackCloudSpeedUp is used the
	/// same way for the back layer.
	/// </summary>
	public float FrontCloudSpeedUp = 1000;
	public float BackCloudSpeedUp = 400;

	/// <summary>
	/// Returns the clip's playback time in seconds, or 0 for any pair that has no clip (the pair is
	/// logged), so a 0 result means nothing was started. The event bus is notified before the pair
	/// is checked, so unsupported pairs are still reported.
	/// </summary>
	public float Animate( TransitionManager.TransitionState from, TransitionManager.TransitionState to )
	{
		JellyServiceLocator.GameplayEventBus.ReportCameraTransitionStart(from, to);
		
		switch( from )
		{
			//from
			case TransitionManager.TransitionState.Wheel:
				switch( to ) //to
				{
					case TransitionManager.TransitionState.SlotMachine:
						return Animate("WheelToSlot");
						
					case TransitionManager.TransitionState.MyIslandView:
						return Animate("WheelToMyIsland");
						
					case TransitionManager.TransitionState.Steal:
						return Animate("WheelToIslandsPoint");

					case TransitionManager.TransitionState.Attack:
						return Animate("WheelToAttack");

					case TransitionManager.TransitionState.ViewIsland:
						// ViewIsland reuses the attack clip at double speed, so a 2 s clip returns
						// 1 s.
						return Animate("WheelToAttack", animationSpeed: 2f);
						
					default:
						Debugger.Log("ArgumentOutOfRange from 'Wheel' parameter 'to' " + to);
						return 0;
				}
				
			//from
			case TransitionManager.TransitionState.SlotMachine:
				switch( to ) //to
				{
					case TransitionManager.TransitionState.Wheel:
						// Return paths play a forward clip reversed rather than a separate clip.
						return Animate("SlotToWheel", true);

					case TransitionManager.TransitionState.MyIslandView:
						// Slot to island reuses the island-to-slot clip played backward.
						return Animate("MyIslandToSlot", true);
					
					default:
						Debugger.Log("ArgumentOutOfRange from 'SlotMachine' parameter 'to' " + to);
						return 0;
				}
				
			//from
			case TransitionManager.TransitionState.MyIslandView:
				switch( to ) //to
				{
					case TransitionManager.TransitionState.Wheel:
						return Animate("MyIslandToWheel",  true);
						
					case TransitionManager.TransitionState.SlotMachine:
						return Animate("MyIslandToSlot");
					
					default:
						Debugger.Log("ArgumentOutOfRange from 'MyIslandView' parameter 'to' " + to);
						return 0;
				}
				
			//from
			case TransitionManager.TransitionState.Steal:
				switch( to ) //to
				{
					case TransitionManager.TransitionState.Wheel:
						return Animate("PointToWheel");
						
					default:
						Debugger.Log("ArgumentOutOfRange from 'Steal' parameter 'to' " + to);
						return 0;
				}

			//from
			case TransitionManager.TransitionState.Attack:
				switch (to) {
					case TransitionManager.TransitionState.Wheel:
						// Attack and ViewIsland both return through the 'WheelToAttack (Return)'
						// clip reversed; ViewIsland plays it at double speed.
						return Animate ("WheelToAttack (Return)", true);
						
					default:
						Debugger.Log("ArgumentOutOfRange from 'Attack' parameter 'to' " + to);
						return 0;
				}

			//from
			case TransitionManager.TransitionState.ViewIsland:
				switch (to) {
					case TransitionManager.TransitionState.Wheel:
						return Animate ("WheelToAttack (Return)", true, animationSpeed: 2f);

					default:
						Debugger.Log ("ArgumentOutOfRange from 'ViewIsland' parameter 'to' " + to);
						return 0;
				}

			default:
				Debugger.Log("ArgumentOutOfRange parameter 'from' " + from);
				return 0;
		}
	}
	
	/// <summary>
	/// Plays the named clip from its start and returns its length divided by animationSpeed, e.g. a
	/// 3 s clip at speed 2 returns 1.5. A speed of zero or below is rejected before the component
	/// is touched, returning 0 with nothing played.
	/// </summary>
	private float Animate( string anim, bool isReversed = false, float animationSpeed = 1 )
	{
		if( animationSpeed <= 0 )
		{
			Debugger.Log("Error: animation speed must be larger than 0.");
			return 0;
		}
		
		UnityEngine.Animation animationComp = GetComponent<UnityEngine.Animation>();

		// Resetting the clip's time first makes a clip that played before start again from its
		// beginning.
		animationComp.Rewind(anim); //rewind any previous animations
		// Playback runs as a coroutine on this component, so deactivating or destroying this
		// GameObject stops it.
		StartCoroutine(AnimationUtil.Play(animationComp, anim, isReversed, animationSpeed, AnimationComplete));
		// The length ignores direction, so reversed playback reports the same duration.
		return animationComp[anim].length / animationSpeed; //return the length of the animation
	}
	
	/// <summary>
	/// Prepares a clip before Play. Reversed starts at the clip's end with speed -1 so it runs back
	/// toward 0; forward starts at 0 with speed 1. Any earlier speed on the clip is overwritten.
	/// </summary>
	private void SetAnimationDirection( string animationName, bool reverse )
	{
		UnityEngine.Animation animationComp = GetComponent<UnityEngine.Animation>();
		if (reverse)
		{
			animationComp[animationName].time = animationComp[animationName].length;
			animationComp[animationName].speed = -1;
		}
		else
		{
			animationComp[animationName].time = 0;
			animationComp[animationName].speed = 1;
		}
	}
	
	/// <summary>
	/// The null check keeps transitions with no subscriber from throwing.
	/// </summary>
	private void AnimationComplete()
	{
		if (OnAnimationComplete != null)
			OnAnimationComplete();
	}
	
	private void EnableWaves()
	{
		JellySingletonHolder<IslandManager, IslandManager>.Instance.Waves.Play();
	}

	private void DisableWaves()
	{
		JellySingletonHolder<IslandManager, IslandManager>.Instance.Waves.Stop();
	}

	/// <summary>
	/// Each call flips the flag and passes the new value, so calls alternate between show and hide;
	/// two calls return the shop to its starting state.
	/// </summary>
	private void BeginAnimateIslandShop()
	{
		_isIslandShopBookmarkShowing = !_isIslandShopBookmarkShowing;
		// The shop's visibility change runs as a coroutine on this component.
		StartCoroutine(JellySingletonHolder<IslandShop, IslandShop>.Instance.SetIslandShopVisibility(_isIslandShopBookmarkShowing));
	}

	/// <summary>
	/// Both receivers get the negated flag before it is flipped, so they always receive the same
	/// new value: the first call passes true and the second passes false.
	/// </summary>
	private void BeginAnimateDailyVisibility()
	{
		JellySingletonHolder<DailySpin,DailySpin>.Instance.AnimateVisibility(!_isDailyVisible);
		JellySingletonHolder<IslandManager,IslandManager>.Instance.SetSeaLevel(!_isDailyVisible);
		_isDailyVisible = !_isDailyVisible;
	}

	private void ShowSideMenu()
	{
		JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSideMenu();
	}
	
	private void HideSideMenu()
	{
		JellySingletonHolder<GUIManager, GUIManager>.Instance.HideSideMenu();
	}
	
	private void ShowTopRightMenu()
	{
		JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTopRightMenu();
	}
	
	private void HideTopRightMenu()
	{
		JellySingletonHolder<GUIManager, GUIManager>.Instance.HideTopRightMenu();
	}
	
	private void ShowStealButtons()
	{
	}

	/// <summary>
	/// Skipped while TransitioningState is ViewIsland, so viewing an island does not open the
	/// attack menu.
	/// </summary>
	private void BeginAnimateAttackGUI()
	{
		if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitioningState == TransitionManager.TransitionState.ViewIsland)
			return;
		
		StartCoroutine(JellySingletonHolder<AttackMenu, AttackMenu>.Instance.Show());
	}

	/// <summary>
	/// Unlike BeginAnimateAttackGUI, this tests CurrentState rather than TransitioningState.
	/// </summary>
	private void BeginHideCannon()
	{
		if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.ViewIsland)
			return;
		
		JellySingletonHolder<CannonAnimations,CannonAnimations>.Instance.HideCannon();
	}

	/// <summary>
	/// Shows the wheel only when the transition heads to Wheel and hides it for SlotMachine or
	/// MyIslandView; any other state leaves visibility unchanged.
	/// </summary>
	private void AnimateWheelVisibility()
	{
		switch( JellySingletonHolder<TransitionManager, TransitionManager>.Instance.TransitioningState )
		{
			case TransitionManager.TransitionState.Wheel:
				JellySingletonHolder<IWheel, Wheel>.Instance.SetWheelAndButtonVisibility(true);
				break;
			case TransitionManager.TransitionState.SlotMachine:
				JellySingletonHolder<IWheel, Wheel>.Instance.SetWheelAndButtonVisibility(false);
				break;
			case TransitionManager.TransitionState.MyIslandView:
				JellySingletonHolder<IWheel, Wheel>.Instance.SetWheelAndButtonVisibility(false);
				break;
		}
	}
	
	private void ShowWheel()
	{
		JellySingletonHolder<IWheel, Wheel>.Instance.SetWheelAndButtonVisibility(true);
	}
	
	private void HideWheel()
	{
		JellySingletonHolder<IWheel, Wheel>.Instance.SetWheelAndButtonVisibility(false);
	}
	
	private void ShowBreakLockText()
	{
		JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowBreakLockText();
	}
	
	/// <summary>
	/// Adds the two speed-up fields to the clouds' current movement values; with the defaults, a
	/// front value of 200 becomes 1200 and a back value of 100 becomes 500. SlowDownClouds undoes
	/// this through ResetSpeed rather than by subtracting.
	/// </summary>
	private void SpeedUpClouds()
	{
		JellySingletonHolder<Clouds, Clouds>.Instance.ChangeSpeed(JellySingletonHolder<Clouds, Clouds>.Instance.FrontCloudsMovement + FrontCloudSpeedUp, JellySingletonHolder<Clouds, Clouds>.Instance.BackCloudsMovement + BackCloudSpeedUp, false);
	}
	
	private void SlowDownClouds()
	{
		JellySingletonHolder<Clouds, Clouds>.Instance.ResetSpeed();
	}
	
	private void MoveTalviVoAvatar()
	{
		JellySingletonHolder<StealTalviVoAvatar,StealTalviVoAvatar>.Instance.MoveToTopBar(animate: false);
	}
	
	private void ShowTalviVoAvatar()
	{
		JellySingletonHolder<StealTalviVoAvatar,StealTalviVoAvatar>.Instance.Show();
	}
	
	private void ShowTopWoodGUI()
	{
		StartCoroutine(JellySingletonHolder<StealMenu,StealMenu>.Instance.Show());
	}
	
	private void HideTopWoodGUI()
	{
		JellySingletonHolder<StealMenu,StealMenu>.Instance.Hide();
	}
	
	private void EnableShip()
	{
		JellySingletonHolder<Clouds, Clouds>.Instance.IsShipActive = true;
	}
		
	private void DisableShip()
	{
		JellySingletonHolder<Clouds,Clouds>.Instance.IsShipActive = false; 
	}
	
	private void ChangeTalviVo()
	{
	}
	
	private void HideStealAnimation()
	{
		JellySingletonHolder<IWheelAnimationManager, WheelAnimationManager>.Instance.HideWheelAnimation(WheelAnimationType.Steal);
	}
	
	private void StopConfetti()
	{
		JellySingletonHolder<ConfettiEffect,ConfettiEffect>.Instance.Stop();
	}
	
	/// <summary>
	/// Clears the pause flag before starting the 'Slot Machine Result' clip.
	/// </summary>
	public void PlaySlotResultAnimation()
	{
		PausedZoomOnSlot = false;
		GetComponent<UnityEngine.Animation>().Play("Slot Machine Result");
	}
	
	/// <summary>
	/// Disabling the clip's AnimationState stops its time from advancing and stops it being
	/// applied, without stopping the clip.
	/// </summary>
	public void PauseSlotResultAnimation()
	{
		PausedZoomOnSlot = true;
		GetComponent<UnityEngine.Animation>()["Slot Machine Result"].enabled = false;
	}
	
	/// <summary>
	/// Forward plays the zoom sound and the 'Zoom On Chest' clip directly. Reverse plays the return
	/// clip backward through AnimationUtil.Play with no completion callback, so OnAnimationComplete
	/// is not raised. Dust is made visible only when reversing. With a callback, the coroutine
	/// waits for the forward clip's length in both directions before invoking it; without one it
	/// ends at once.
	/// </summary>
	public IEnumerator ZoomOnChest( bool reverse, Action callback = null )
	{
		var animationComp = GetComponent<UnityEngine.Animation>();
		if( reverse )
		{
			StartCoroutine(AnimationUtil.Play(animationComp, "Zoom On Chest (return)", true, 1f, null));
		}
		else
		{
			JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.TreasureChestZoom);
			animationComp.Play("Zoom On Chest");
		}
		
		JellySingletonHolder<DailySpin, DailySpin>.Instance.SetDustVisibility(reverse);
		
		if( callback != null )
		{
			yield return new WaitForSeconds(animationComp["Zoom On Chest"].length);
			callback();
		}
	}

	/// <summary>
	/// The callback is assigned before Play so it belongs to this move; passing null clears any
	/// earlier handler.
	/// </summary>
	public void MoveCameraToPosition(Vector3 position, bool localPosition, JellyTween.TweenCompleteHandler callback = null)
	{
		MainCamera.OnTweenComplete = callback;
		MainCamera.Play(position, 0.5f, localPosition: localPosition);
	}

	/// <summary>
	/// islandIndex is zero-based, so index 0 plays 'PointToIsland1'. SetAnimationDirection runs
	/// first, so a reverse zoom starts at the clip's end and plays back toward the point view.
	/// </summary>
	public void ZoomEnemyIsland(int islandIndex, bool reverse)
	{
		JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.StealIslandZoom);
		string animations = string.Format("PointToIsland{0}", islandIndex + 1);
		SetAnimationDirection(animations, reverse);

		// play the corresponding island animation
		GetComponent<UnityEngine.Animation>().Play(animations);
	}

	/// <summary>
	/// Uses the same zero-based naming as ZoomEnemyIsland and returns the raw clip length; that
	/// method plays at speed 1 or -1, so the length equals the zoom's duration in either direction.
	/// </summary>
	public float GetZoomEnemyIslandTime(int islandIndex)
	{
		return GetComponent<UnityEngine.Animation>()[string.Format("PointToIsland{0}", islandIndex + 1)].length;
	}

	public void EnableAttackIslandShallowWater()
	{
		JellySingletonHolder<IslandManager, IslandManager>.Instance.AttackIslandShallowWater.SetActive(true);
	}

	public void DisableAttackIslandShallowWater()
	{
		JellySingletonHolder<IslandManager, IslandManager>.Instance.AttackIslandShallowWater.SetActive(false);
	}

	/// <summary>
	/// Projects the point through the main camera to screen pixels, then unprojects it with the
	/// tk2d camera. The screen point's z, its distance from the main camera, is reused as the depth
	/// for the tk2d camera.
	/// </summary>
	public static Vector3 WorldPointToGUIPoint(Vector3 worldPoint)
	{
		return tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Camera.main.WorldToScreenPoint(worldPoint));
	}

	/// <summary>
	/// Inverse of WorldPointToGUIPoint: the same round trip with the two cameras swapped.
	/// </summary>
	public static Vector3 GUIPointToWorldPoint(Vector3 guiPoint)
	{
		return Camera.main.ScreenToWorldPoint(tk2dCamera.Instance.GetComponent<Camera>().WorldToScreenPoint(guiPoint));
	}

	public override void Init()
	{
	}

	/// <summary>
	/// Calculate the pixel delta of two world points between its different representation in 2 cameras.
	/// </summary>
	/// <param name="p1"></param>
	/// <param name="p2"></param>
	/// <param name="c1"></param>
	/// <param name="c2"></param>
	/// <returns>Pixels delta (p2.Screen - p1.Screen)</returns>
	public static Vector2 GetScreenDelta(Vector3 p1, Vector3 p2, Camera c1, Camera c2)
	{
		// Casting to Vector2 drops depth, so only the on-screen difference is returned; e.g.
		// screen points (100,50) and (130,20) give (30,-30).
		var p1d = (Vector2) c1.WorldToScreenPoint(p1);
		var p2d = (Vector2) c2.WorldToScreenPoint(p2);

		return p2d - p1d;
	}

	/// <summary>
	/// Moves <paramref name="pos"/> by delta in screen.
	/// </summary>
	/// <param name="pos"></param>
	/// <param name="pixelDelta"></param>
	/// <param name="cam"></param>
	/// <returns></returns>
	public static Vector3 MoveByScreenPixels(Vector3 pos, Vector2 pixelDelta, Camera cam)
	{
		var screenPos = cam.WorldToScreenPoint(pos);
		var newPos = screenPos + (Vector3) pixelDelta;
		// Restoring the original depth keeps the point at the same distance from the camera, so
		// only its on-screen position moves.
		newPos.z = screenPos.z;
		
		return cam.ScreenToWorldPoint(newPos);
	}

	/// <summary>
	/// Moves <paramref name="pos"/> by <paramref name="inchDelta" /> inches in the screen.
	/// </summary>
	/// <param name="pos"></param>
	/// <param name="inchDelta"></param>
	/// <param name="cam"></param>
	/// <returns></returns>
	public static Vector3 MoveByScreenInch(Vector3 pos, Vector2 inchDelta, Camera cam)
	{
		// Converts inches to pixels with Screen.dpi, e.g. 0.5 inch at 300 dpi is 150 pixels. Unity
		// reports 0 dpi when it cannot find the value, which leaves the point where it was.
		return MoveByScreenPixels(pos, inchDelta*Screen.dpi, cam);
	}

}
