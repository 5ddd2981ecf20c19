/*
 * Plays, hides and queries the three wheel effects (steal, spins, shield), each selected by a
 * WheelAnimationType value. Spins and Shield are passed where a WheelAnimation is expected, so all
 * three share that base class's coroutine show path and reset-to-hide path. In each switch, an
 * enum value not listed gets a neutral answer: nothing happens, a length of 0, or not playing.
 */
using UnityEngine;

/// <summary>
/// Wheel animation manager.
/// Manages the animations on the wheel; 
/// such as steal animation
/// spins animation
/// shield animation
/// </summary>
public class WheelAnimationManager : JellySingleton<IWheelAnimationManager, WheelAnimationManager>, IWheelAnimationManager {
	
	public WheelAnimation Steal;
	public SpinAnimation Spins;
	[field: SerializeField] public ShieldAnimation Shield { get; set; }
	
	void Start()
	{
		// Until the game manager reports it is initialised, Steal stays under its current parent.
		if (!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
			return;
		
		// Moves the steal effect under the wheel's animation container, so its local position and
		// rotation are then taken relative to that container.
		Steal.transform.parent = JellySingletonHolder<IWheel, Wheel>.Instance.AnimationContainer;
	}
	
	/// <summary>
	/// show the specific animation.
	/// </summary>
	public void ShowWheelAnimation(WheelAnimationType wheelAnimationType)
	{
		switch (wheelAnimationType)
		{
		case WheelAnimationType.Steal:
			PlayAnimation(Steal);
			break;
		case WheelAnimationType.Spins:
			PlayAnimation(Spins);
			break;
		case WheelAnimationType.Shield:
			PlayAnimation(Shield);
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Hide the specific animation.
	/// </summary>
	public void HideWheelAnimation(WheelAnimationType wheelAnimationType)
	{
		switch (wheelAnimationType)
		{
		case WheelAnimationType.Steal:
			Steal.ResetAnimation();
			break;
		case WheelAnimationType.Spins:
			Spins.ResetAnimation();
			break;
		case WheelAnimationType.Shield:
			Shield.ResetAnimation();
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Steal is checked when it is assigned, and Spins and Shield are always checked.
	/// </summary>
	public bool IsPlaying() {
		if (Steal != null && Steal.IsPlaying())
			return true;
		else
			return Spins.IsPlaying() || Shield.IsPlaying();
	}
	
	public float GetAnimationLength(WheelAnimationType wheelAnimationType)
	{
		switch (wheelAnimationType)
		{
		case WheelAnimationType.Steal:
			return Steal.GetAnimationLength();
		case WheelAnimationType.Spins:
			return Spins.GetAnimationLength();
		case WheelAnimationType.Shield:
			return Shield.GetAnimationLength();
		default:
			return 0;
		}
	}
	
	public bool IsPlaying(WheelAnimationType wheelAnimationType)
	{
		switch (wheelAnimationType)
		{
		case WheelAnimationType.Steal:
			return Steal.IsPlaying();
		case WheelAnimationType.Spins:
			return Spins.IsPlaying();
		case WheelAnimationType.Shield:
			return Shield.IsPlaying();
		default:
			return false;
		}
	}
	
	private void PlayAnimation (WheelAnimation wheelAnimation)
	{
		// The coroutine is started on this manager, so it runs under the manager's lifetime rather
		// than the effect object's.
		wheelAnimation.gameObject.SetActive(true);
		StartCoroutine(wheelAnimation.Play());
	}
	
	private void HideAnimation (WheelAnimation wheelAnimation)
	{
		wheelAnimation.ResetAnimation();
	}
	
	/// <summary>
	/// Empty: the manager needs no setup beyond Start.
	/// </summary>
	public override void Init(){}
}
