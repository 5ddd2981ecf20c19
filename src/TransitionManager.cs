/*
 * Moves the game between its main views (wheel, daily slot machine, own island, and the steal,
 * attack and view-island scenes) by driving a camera animation and showing or hiding each view's
 * objects. A transition starts from a swipe or a direct TransitionTo call, which checks guards,
 * closes open panels, tears down the current view, prepares the target and records it as
 * TransitioningState. When the camera reports its animation finished, OnCameraAnimationComplete
 * hides the old view, commits the new CurrentState, clears IsTransitioning and runs the stored
 * callback. Start must have run after GameManager initialised for swipes and camera completion to
 * reach this class.
 */
using System;
using PirateKings.GUI;
using PirateKings.Input;
using MideRel;
using UnityEngine;
using System.Collections;

public class TransitionManager : JellySingleton<TransitionManager, TransitionManager>
{
	//fires whenever the current state is set
	public Action Transitioned;
	
	//fires when camera starts transitioning
	public event Action<TransitionState, TransitionState, float> OnTransitionStart;

	//fires when camera stops transitioning
	public event Action<TransitionState> OnTransitionEnd;
	
	//TRANSITION LOGIC -----

	private TransitionState _currentState;
	
	/// <summary>
	/// Cache for the collider found by name; while the lookup finds nothing it stays null and is
	/// searched again on the next access.
	/// </summary>
	private GameObject __spillBubbleCollider;
	private GameObject _spillBubbleCollider
	{
		get
		{
			if (__spillBubbleCollider == null)
			{
				__spillBubbleCollider = GameObject.Find("Spill bubble collider");
			}
			return __spillBubbleCollider;
		}
	}
    
    public enum TransitionState
    {
        Wheel, // boom or wheel
        SlotMachine, // free daily spin
        MyIslandView,
        Steal, // scout view of a certain island
        Attack, // viewing your friend's island
        ViewIsland,
        Idle,
        TransitionToMap,
        None,
    };
    
    public enum TransitionTrigger
    {
        None,   //Generic, used when something triggers the view change
        MenuButton,
        Swipe,	//Swipe
        Loading,	//When you enter the slot machine via the initial game loading
	    //When you enter the slot machine by clicking the minipopup.
        DailyMiniPopup
    };
    /// <summary>
    /// Target of the current or most recent transition; it becomes CurrentState only when the
    /// camera animation completes.
    /// </summary>
    public TransitionState TransitioningState { get; private set; }
    //Set to false when the camera animation completes
    public bool IsTransitioning { get; private set; }
    /// <summary>
    /// Setting this always fires Transitioned, even when the value is unchanged.
    /// </summary>
    public TransitionState CurrentState
    {
        get
        {
            return _currentState;
        }
        private set
        {
            _currentState = value;
            if (Transitioned != null)
            {
                Transitioned();
            }
        }
    }
	
	private int _targetAnchorNumber;
	
	// Use this for initialization
	private void Start ()
	{
		// If GameManager is not yet initialised, nothing is subscribed, so swipes and camera
		// completions are ignored for this object's lifetime.
		if (!GameManager.Instance.IsInit)
		{
			return;
		}
		
		CurrentState = TransitionState.Wheel;
	    
	    JellyServiceLocator.InputManager.OnSwipe += HandleSwipe;

	    DailySpin.Instance.gameObject.SetActive(false);

	    CameraManager.Instance.OnAnimationComplete += OnCameraAnimationComplete;
	}

	/// <summary>
	/// Holds the TransitionTo callback from animation start until OnCameraAnimationComplete runs
	/// and clears it.
	/// </summary>
	private Action _transitionFinishCallback;

	/// <summary>
	/// Maps swipe direction and screen position to a target view. For example, on the wheel a left
	/// swipe with xPercent 0.7 (at least 0.66) opens the island, while one with 0.5 does nothing.
	/// </summary>
	public void HandleSwipe(SwipeDirection direction, float xPercent, float yPercent)
	{
		if (IsTransitioning)
		{
			return;
		}

		switch (CurrentState)
		{
			case TransitionState.Wheel:

				if (direction == SwipeDirection.Left && xPercent >= 0.66f)
				{
					StartCoroutine(TransitionTo(TransitionState.MyIslandView));
				}
				else if (direction == SwipeDirection.Up && yPercent <= 0.22f)
				{
					StartCoroutine(TransitionTo(TransitionState.SlotMachine, TransitionTrigger.Swipe));
				}
				break;

			case TransitionState.SlotMachine:

				if (direction == SwipeDirection.Down && yPercent >= 0.6f)
				{
					StartCoroutine(TransitionTo(TransitionState.Wheel));
				}

				break;

			// Swipes are ignored while the island shop's draggable panel is open.
			case TransitionState.MyIslandView:

				//Dragged Up
				if (IslandShop.Instance.DraggbleUI.IsOpen)
				{
					return;
				}

				if (direction == SwipeDirection.Right && xPercent <= 0.25f)
				{
					StartCoroutine(TransitionTo(TransitionState.Wheel));
				}
				else if (direction == SwipeDirection.Up 
					&& yPercent <= 0.46f
					&& yPercent >= 0.1f)
				{
					StartCoroutine(TransitionTo(TransitionState.SlotMachine, TransitionTrigger.Swipe));
				}
				break;

			case TransitionState.Steal:
				break;
			
			case TransitionState.Attack:
				break;

			case TransitionState.ViewIsland:
				break;

			default:
				// Idle, TransitionToMap and None as the current state raise an exception on any
				// swipe.
				throw new ArgumentOutOfRangeException();
		}
	}
	
	//Triggers an animation to animate camera to new one; can be manually forced if not false
	public IEnumerator TransitionTo(TransitionState newState, TransitionTrigger trigger = TransitionTrigger.None, Action Callback = null)
	{
		if (!GameManager.Instance.IsInit)
		{
			yield break;
		}

		//Prevent transition abuse
		if (IsTransitioning)
		{
			yield break;
		}
		
		//This is for tutorial only
		if (!TutorialManager.Instance.CanFreeSwipe)
		{
			if (CurrentState == TransitionState.Wheel && newState == TransitionState.MyIslandView)
			{
				if (!TutorialManager.Instance.CanSwipeToIsland)
				{
					yield break;
				}
			}
			else if (CurrentState == TransitionState.MyIslandView && newState == TransitionState.Wheel)
			{
				if (!TutorialManager.Instance.CanSwipeToWheel)
				{
					yield break;
				}
			}
			else if (CurrentState != TransitionState.Attack
			         && CurrentState != TransitionState.Steal
			         && newState != TransitionState.Attack
			         && newState != TransitionState.Steal)
			{
				yield break;
			}
		}

		// The spill bubble collider is active only while the wheel is the target view.
		_spillBubbleCollider.SetActive(newState == TransitionState.Wheel);

		GUIManager.Instance.HideNavigationButtons();

		// Stays false when the target equals the current view, because no camera animation will
		// follow to clear it.
		IsTransitioning = newState != CurrentState;
        
        //If the main menu ui is open, close it.
        var mainMenuController = MideRel.JellyServiceLocator.MainMenuInterface;
        if (mainMenuController.IsDraggableUiOpen)
        {
            //Waits until draggable UI is closed...
            yield return StartCoroutine(mainMenuController.WaitDraggableSlideClose());
        }
        

        // Same-view request: no animation plays, so the flag is cleared and the callback runs at
        // once instead of through OnCameraAnimationComplete.
        if (newState == CurrentState)
        {
            IsTransitioning = false;
            if (Callback != null)
            {
                Callback();
            }
            yield break;
        }
        
		JellyServiceLocator.TraceLogManager.WriteEntry("View transition from: " + CurrentState + " to: " + newState, "Main");
				
		//Wait until its closed to initiate animation due to async draggable slide close
		if (IslandShop.Instance.DraggbleUI.IsOpen)
		{
			yield return StartCoroutine(IslandShop.Instance.DraggbleUI.WaitSlideClose());
		}

		if (GUIManager.Instance.FinishedIsland.IsVisible)
		{
			GUIManager.Instance.HideFinishIsland();
		}

	    if (IslandNameView.Instance.IsOpen)
	    {
		    IslandNameView.Instance.Hide();
	    }

	    _transitionFinishCallback = Callback;
        
	    if (MideRel.JellyServiceLocator.MainMenuInterface.IsActiveSelf)
	    {
		    mainMenuController.DraggableSlide(false);   
	    }


	    // The camera animation is started with the old state still current. Its completion comes
	    // back through OnCameraAnimationComplete, and the returned duration is passed to
	    // OnTransitionStart listeners.
	    var animDuration = CameraManager.Instance.Animate(CurrentState, newState);
		
        if (OnTransitionStart != null)
        {
            OnTransitionStart(CurrentState, newState, animDuration);
        }
        MideRel.JellyServiceLocator.GameplayEventBus.ReportCameraTransitionStart(CurrentState, newState);
        
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.Transition, loop: false);
		
        // Exit step for the view being left. Idle, TransitionToMap and None here raise an
        // exception after the animation has already started.
        switch (CurrentState)
        {
            case TransitionState.Wheel:

	            // The player island is moved out only when leaving the wheel for the slot machine
	            // or the island view; the other scenes keep it where it is.
	            if (newState != TransitionState.Attack && 
	                newState != TransitionState.Steal && 
	                newState != TransitionState.ViewIsland)
	            {
		            IslandManager.Instance.MovePlayerIsland(false);	
	            }
	            
                
                GUIManager.Instance.HidePromotionalIcon();
                break;
            case TransitionState.SlotMachine:
	            AnalyticsManager.LogDailyBonusExit();
	            TutorialManager.Instance.OnCloseDaily();
                GUIManager.Instance.HideBuyTokensButton();
		        TokenCountdown.Instance.Hide();
                TreasureChest.Instance.StopShakingChest();
                break;
            case TransitionState.MyIslandView:
	            
	            if (IslandNameView.Instance.IsOpen)
	            {
		            IslandNameView.Instance.Hide();
	            }
	            
                if (GUIManager.Instance.FinishedIsland.IsVisible)
				{
					GUIManager.Instance.HideFinishIsland();
				}

				if (ActionPopupManager.Instance.Visible)
				{
					ActionPopupManager.Instance.Hide();
				}

                break;
            case TransitionState.Attack:
                IslandManager.Instance.PlayerIsland.gameObject.SetActive(true);
                break;
			case TransitionState.Steal:
                break;

			case TransitionState.ViewIsland:
	            IslandManager.Instance.PlayerIsland.gameObject.SetActive(true);
	            break;


			default:
				throw new ArgumentOutOfRangeException();
        }
        
        //Enter the next one, animation should start
 
        switch (newState)
        {
            case TransitionState.Wheel:
	            
	            TutorialManager.Instance.OnWheelView();

	            // The wheel is shown again only when coming from a view that hides it, such as
	            // Attack or Steal. Slot machine and island views never hide it on exit.
	            if (CurrentState != TransitionState.SlotMachine && CurrentState != TransitionState.MyIslandView)
	            {
		            Wheel.Instance.ShowWheel();
	            }
	            
	            IslandManager.Instance.PlayerIsland.gameObject.SetActive(true);
	            
				// The island is not moved back while the finish-island treasure sequence is
				// playing.
				if (!FinishIslandTreasure.Instance.IsPlaying)
	            {
		            IslandManager.Instance.MovePlayerIsland(true);
	            }
                
                break;
            case TransitionState.SlotMachine:
                DailySpin.Instance.gameObject.SetActive(true);

                AnalyticsManager.LogDailyBonusEnter(
                    trigger.ToString(),
                    SlotMachine.Instance.HasFreeCoin,
                    TreasureChest.Instance.IsReady
                );
                
                // A coin left inserted from an earlier visit is reset so the slot machine opens
                // empty.
                if (SlotMachine.Instance.InsertedCoin != null)
                {
                    SlotMachine.Instance.InsertedCoin.ResetState();
                    SlotMachine.Instance.InsertedCoin = null;
                }

                break;
            case TransitionState.MyIslandView:
	            TutorialManager.Instance.OnIslandView();
                IslandShop.Instance.gameObject.SetActive(true);
                break;
			case TransitionState.Steal:
                GUIManager.Instance.TopRightMenu.SetBuyButtonActive(false);
                break;
            case TransitionState.ViewIsland:
	            IslandManager.Instance.AttackIsland.gameObject.SetActive(true);
	            break;
            case TransitionState.Attack:
                GUIManager.Instance.TopRightMenu.SetBuyButtonActive(false);
                break;
            default:
                throw new ArgumentOutOfRangeException("newState");
        }
        
        //Update state
        TransitioningState = newState;
	}
	
	/// <summary>
	/// Finishes a transition started by TransitionTo. It runs the old view's fade-out, commits the
	/// new state and fires the end events, then clears the busy flag before the target's fade-in
	/// and the stored callback.
	/// </summary>
	private void OnCameraAnimationComplete()
	{
		//Fade out
        switch (CurrentState)
        {
            case TransitionState.Wheel:
                Wheel.Instance.HideWheel();
                break;
            case TransitionState.SlotMachine:
                DailySpin.Instance.gameObject.SetActive(false);
                break;
            case TransitionState.MyIslandView:
                IslandShop.Instance.gameObject.SetActive(false);
                break;
			case TransitionState.Steal:
                IslandManager.Instance.DisableStealIslands();
				break;
            case TransitionState.Attack:
                IslandManager.Instance.DisableViewIsland();
                break;
			case TransitionState.ViewIsland:
				IslandManager.Instance.DisableViewIsland();
				break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        
	    // Fires Transitioned through the property setter.
	    CurrentState = TransitioningState;

        if (OnTransitionEnd != null)
        {
            OnTransitionEnd(TransitioningState);
        }

        JellyServiceLocator.GameplayEventBus.ReportCameraTransitionEnd(CurrentState);
        
        //ALL fade-in logic here after fade out
        
        IsTransitioning = false;
        
		// The player island collider is disabled by default; only the wheel and slot machine
		// branches turn it back on.
		IslandManager.Instance.PlayerIsland.GetComponent<Collider>().enabled = false;

	    if (CurrentState == TransitionState.Wheel)
	    {
		    //After the transition finishes show queued popups
		    GUIManager.Instance.ShowQueuedPopups();
	    }

		switch (TransitioningState)
		{
			case TransitionState.Wheel:
				GUIManager.Instance.TopRightMenu.SetBuyButtonActive(true);
				IslandManager.Instance.PlayerIsland.GetComponent<Collider>().enabled = true;
				TalviVoBar.Instance.ChangeTalviVo();
				Wheel.Instance.WheelButton.OnTransitionToWheelComplete();
		    GUIManager.Instance.ShowPromotionalIcon();
				break;
            case TransitionState.SlotMachine:
                IslandManager.Instance.PlayerIsland.GetComponent<Collider>().enabled = true;
                GUIManager.Instance.ShowBuyTokensButton();
		        StartCoroutine(TokenCountdown.Instance.Show());
                TreasureChest.Instance.StartShakingChest();
                break;
            case TransitionState.MyIslandView:

	            // A completed island shows the finish panel instead of the island name view.
	            if (IslandManager.Instance.CheckIslandCompletion())
	            {
		            GUIManager.Instance.ShowFinishIsland();
	            }
                else if (!IslandNameView.Instance.IsOpen)
                {
                    StartCoroutine(IslandNameView.Instance.Show(GameManager.Instance.PlayerMetadata));
                }
                
                if (IslandManager.Instance.DidFinishMaxIsland)
	            {
		            GUIManager.Instance.ShowFinalIslandMessage();
	            }


                break;
            case TransitionState.Steal:
                //Player island is covered by the scout view
                IslandManager.Instance.PlayerIsland.gameObject.SetActive(false);
                break;
            case TransitionState.Attack:
                IslandManager.Instance.PlayerIsland.gameObject.SetActive(false);
                break;
			case TransitionState.ViewIsland:
				IslandManager.Instance.PlayerIsland.gameObject.SetActive(false);
				break;
            default:
                throw new ArgumentOutOfRangeException();
        }

		// Cleared after the call so that a later transition without a callback does not run it
		// again.
		if (_transitionFinishCallback != null)
		{
			_transitionFinishCallback();
			_transitionFinishCallback = null;
		}
	}

	public override void Init()
	{
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Drops all event subscribers so listeners are not held after this object is destroyed.
		OnTransitionStart = null;
		OnTransitionEnd = null;
	}
}
