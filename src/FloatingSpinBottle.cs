/*
 * Shows a floating bottle that rises out of the water when the player is low on spins and rewarded
 * videos are available, and sinks it otherwise. UpdateVisibility makes the decision after cash,
 * spins and shield wheel results and after a transition to the map ends, while the start of that
 * transition sinks the bottle quickly. Show and Hide move the object between _floatPosition and
 * _sinkPosition with a MoveTween, and the object is inactive whenever it is fully sunk. A touch
 * squeezes the bottle and a release reports the click on the gameplay event bus.
 */
using MideRel;
using System;
using System.Collections;
using PirateKings.Managers.IncentiveManager;
using UnityEngine;

public class FloatingSpinBottle : JellySingleton<FloatingSpinBottle, FloatingSpinBottle>, ITouchable
{
	public const float SHOW_HIDE_TIME = 2f;
	public const float HIDE_TIME_ON_TRANSITION = 0.5f;

	private MoveTween _positionTween;

	private Vector3 _sinkPosition;
	private Vector3 _floatPosition;
	
	public ParticleSystem Ripples;
	public Transform BottleTransform;
	private float _originalBottleScale;

	public Easing.EaseType EaseType = Easing.EaseType.QuadEaseOut;
	public float SinkAmount = 5f;

	public float BottleScaleOnClick = 0.9f;
	private Easing.EaseType BottleClickEase = Easing.EaseType.ExpoEaseOut;

	public float ScaleTweenTime = 0.2f;
	private ScaleTween _scaleTween;

	public bool IsBottleShowing { get; private set; }
	public bool WasBottleShowing { get; private set; }

	#region Overriden JellySingleton methods

	public override void Init()
	{
		gameObject.SetActive(false);

		_positionTween = gameObject.AddComponent<MoveTween>();
		_scaleTween = gameObject.AddComponent<ScaleTween>();

		_floatPosition = transform.localPosition;
		// The sink target sits SinkAmount below the resting spot, e.g. y 2 and SinkAmount 5 give y
		// -3.
		_sinkPosition = new Vector3(_floatPosition.x, _floatPosition.y - SinkAmount, _floatPosition.z);

		transform.localPosition = _sinkPosition;

		SubscribeToWheelInitiated();

		JellySingletonHolder<TransitionManager, TransitionManager>.Instance.OnTransitionEnd += OnTransitionEnd;
		JellySingletonHolder<TransitionManager, TransitionManager>.Instance.OnTransitionStart += OnTransitionStart;

		// Only the x scale is kept, and the click tween restores a uniform scale from it.
		_originalBottleScale = transform.localScale.x;
	}

	private void SubscribeToWheelInitiated()
	{
		// Removing before adding keeps a single subscription if this runs more than once; the same
		// pattern re-attaches OnFinishSpin each time a wheel is initiated.
		JellyServiceLocator.GameplayEventBus.WheelInitiated -= SubscribeToOnWheelInitiated;
		JellyServiceLocator.GameplayEventBus.WheelInitiated += SubscribeToOnWheelInitiated;
	}
	
	private void SubscribeToOnWheelInitiated()
	{
		JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin -= OnFinishSpin;
		JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin += OnFinishSpin;
	}
    
	private void OnTransitionStart(TransitionManager.TransitionState transitionState, TransitionManager.TransitionState to, float animationLength)
	{
		if (transitionState == TransitionManager.TransitionState.TransitionToMap)
		{
			Hide(HIDE_TIME_ON_TRANSITION, Easing.EaseType.ExpoEaseOut);
		}
	}

	private void OnTransitionEnd(TransitionManager.TransitionState transitionState)
	{
		if (transitionState == TransitionManager.TransitionState.TransitionToMap)
		{
			UpdateVisibility();
		}
	}

	private void OnFinishSpin(WheelSegmentEconomy resultEconomy)
	{
		switch (resultEconomy.EconomyType)
		{
			case WheelEconomyType.Cash:
			case WheelEconomyType.Spins:
			case WheelEconomyType.Shield:
				UpdateVisibility();
				break;
			// Attack and Steal results leave the bottle as it is; any other unlisted type throws.
			case WheelEconomyType.Attack:
				return;
			case WheelEconomyType.Steal:
				return;
			default:
				throw new ArgumentOutOfRangeException("spinResultType");
		}
	}

	#endregion

	private IEnumerator Show()
	{
		bool woodenChestFeatureFlag = LoginResponseContainer.LoginResponse.Variables.is_wooden_chest_enabled_v277;
		
		if (woodenChestFeatureFlag)
		{
			yield break;
		}

		if (gameObject.activeSelf)
		{
			yield break;
		}

		gameObject.SetActive(true);
		
		// Skip a frame to prevent incorrect positioning before the update 
		yield return new WaitForEndOfFrame();

		_positionTween.OnTweenComplete = OnTweenComplete;

		Ripples.Play();
		
		_positionTween.Play(_floatPosition, SHOW_HIDE_TIME, EaseType, 0, true);
		IsBottleShowing = true;

		if (!WasBottleShowing)
		{
			IIncentiveManager incentiveManager = JellyServiceLocator.IncentiveManager;
			// WasBottleShowing latches: once set true while the video cap is not reached, it is
			// never reset here.
			WasBottleShowing = !incentiveManager.ReachedSpinBottleRVMaxCap;
		}
	}

	void OnTweenComplete()
	{
	}
	
	public void Hide(float hideTime, Easing.EaseType easeType)
	{
		// Hiding an inactive bottle does nothing, so a second Hide while sunk has no effect.
		if (!gameObject.activeSelf)
		{
			return;
		}
			
		IsBottleShowing = false;
		Ripples.Stop();

		_positionTween.OnTweenComplete = OnSink;

		_positionTween.Play(_sinkPosition, hideTime, easeType, 0, true);
	}

	private void OnSink()
	{
		Ripples.Clear();
		_positionTween.OnTweenComplete = null;
		// Inactive once sunk, which is what Show checks to skip a bottle that is already up.
		gameObject.SetActive(false);
	}

	#region ITouchable implementation

	public void OnTouch()
	{
		_scaleTween.OnTweenComplete = OnScaleTweenComplete;
		_scaleTween.Play(Vector3.one * BottleScaleOnClick, ScaleTweenTime, BottleClickEase, 0, true);
	}

	private void OnScaleTweenComplete()
	{
		// Clearing the callback first makes the restore tween the last step instead of restarting
		// the squeeze.
		_scaleTween.OnTweenComplete = null;
		_scaleTween.Play(Vector3.one * _originalBottleScale, ScaleTweenTime, BottleClickEase, 0, true);
	}

	public void OnRelease()
	{
		JellyServiceLocator.GameplayEventBus.ReportFloatingBottleClicked();
	}

	#endregion
       
	public void UpdateVisibility()
	{
		bool woodenChestFeatureFlag = LoginResponseContainer.LoginResponse.Variables.is_wooden_chest_enabled_v277;
		
		if (woodenChestFeatureFlag)
		{
			return;
		}
		
		Debugger.Log("\n\nSSA: Started checking bottle visibility\n\n");

		CKMClient ckm = JellyServiceLocator.CkmClient;

		// Players with fewer than 25 total spins never see the bottle.
		if (ckm.LatestPlayerImage.TotalSpins < 25)
		{
			Debugger.Log("\n\nSSA: Player is still in the tutorial\n\n");
			return;
		}

		string spinsAmountString = LoginResponseContainer.LoginResponse.GetDynamicParameterByName(DynamicParameterStrings.OFFERS_MIN_SPINS_AMOUNT, "-1");

		int spinsAmountForVideo;
		// A missing, unparsable or negative threshold returns without hiding, so a bottle already
		// up stays up; the default "-1" falls into this case.
		if (!int.TryParse(spinsAmountString, out spinsAmountForVideo) || spinsAmountForVideo < 0)
		{
			Debugger.Log("\n\nSSA: No minimal spin amount on the server!\n\n");
			return;
		}

		IIncentiveManager incentiveManager = JellyServiceLocator.IncentiveManager;
		if (!incentiveManager.IsVideosAvailable)
		{
			Debugger.Log("\n\nSSA: No RVInitSuccess sent from plugin init, hiding bottle\n\n");
			Hide(SHOW_HIDE_TIME, EaseType);
			return;
		}

		// Shows only at or below the threshold: with a threshold of 10, 10 spins shows the bottle
		// and 11 sinks it.
		if (ckm.LatestPlayerImage.Spins > spinsAmountForVideo)
		{
			Debugger.Log("\n\nSSA: Player has more than minimal spins for a video\n\n");
			Hide(SHOW_HIDE_TIME, EaseType);
			return;
		}

		// Started on the GameManager because this object is inactive while sunk, and Unity cannot
		// start a coroutine on an inactive GameObject.
		JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutine(Show());
	}

	#region JellySingleton overrides

	private void UnsubscribeToWheelInitiated()
	{
		JellyServiceLocator.GameplayEventBus.WheelInitiated -= SubscribeToOnWheelInitiated;
	}
    
	private void UnsubscribeToOnWheelInitiated()
	{
		if (JellySingletonHolder<IWheel, Wheel>.Instance == null)
		{
			// Wheel singleton was already destroyed during scene switch
			return;
		}

		JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin -= OnFinishSpin;
	}

	protected void OnDestroy()
	{
		UnsubscribeToWheelInitiated();
		UnsubscribeToOnWheelInitiated();
	}

	#endregion
}
