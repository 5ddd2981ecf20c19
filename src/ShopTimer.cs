/*
 * Shows a sale countdown in a UI text, driven by tick and done events from a sibling TimeCounter.
 * Initialize must run first, because Show and Hide do nothing until IsInit takes the counter's
 * Init result. Each tick formats the remaining time in either a long labelled form or a compact
 * short form. When the countdown ends, the text switches to an ending message and the object
 * pulses between two scales until a later Initialize stops it. A language change re-applies the
 * ending text.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TimeCounter))]
[RequireComponent(typeof(ScaleTween))]
public class ShopTimer : MonoBehaviour {
	
	private	ScaleTween		_tween;
	private TimeCounter		_timer;
	private Text			_text;
	private bool			_isShortMode;
	private bool			_timerDone;
	/// <summary>
	/// Read from the login response. In short mode with a day or more left, it chooses total hours
	/// over a days-and-hours display.
	/// </summary>
	private bool			_timerHourDisplayAB;

	public bool				IsInit { get; private set; }

	public float			BigScale = 1.1f;
	public float			SmallScale = 1.0f;
	public float			ShrinkEnlargeTime = 0.5f;
	public Easing.EaseType	ShrinkEnlargeEase = Easing.EaseType.CubicEaseInOut;

	#region Public Methods
	protected void Awake()
	{
		_timer = GetComponent<TimeCounter>();
		_text = GetComponent<Text>();
		_tween = GetComponent<ScaleTween>();

		_text.text = string.Empty;
		_text.enabled = false;

		LocalizationManager.OnLocalizeEvent += LocalizationManagerOnLocalizeEvent;
	}

	private void Start()
	{
		_timerHourDisplayAB = LoginResponseContainer.LoginResponse.Variables.navigation_btn_timer_hour_display;
	}

	private void LocalizationManagerOnLocalizeEvent()
	{
		if (_timerDone)
		{
			TimerDone();
		}
	}

	public void Initialize(float saleTimeSeconds, bool shortMode = false)
	{
		// Removed before adding, so repeated calls keep a single handler each.
		_timer.OnTimerTick -= SetText;
		_timer.OnTimerTick += SetText;
		_timer.OnTimerDone -= TimerDone;
		_timer.OnTimerDone += TimerDone;
		if (_timerDone)
		{
			// A new countdown ends the pulse of the finished one.
			_tween.OnTweenComplete = null;
			_tween.Stop();
			transform.localScale = Vector3.one * SmallScale;
		}
		_timerDone = false;
		_isShortMode = shortMode;
		IsInit = _timer.Init(saleTimeSeconds);
	}

	/// <summary>
	/// Unsubscribes from ticks but keeps the done handler, which Initialize removes and re-adds.
	/// The call to OnShrinkComplete starts the pulse with an enlarge, so a language change after
	/// the end restarts the pulse.
	/// </summary>
	private void TimerDone()
	{
		_timer.OnTimerTick -= SetText;
		_timerDone = true;
		if(_isShortMode)
		{
			_text.text = PirateKingStrings.Shop.EndingMark;
		}
		else
		{
			_text.text = PirateKingStrings.Shop.SaleEnding;
		}
		OnShrinkComplete();
	}

	private void SetText(TimeSpan time)
	{
		// If timer already done, it's possible that must updated-text is not deleted yet and overwrite on timer ended text.
		// so skip updating if timer already done.
		if (_timerDone)
		{
			return;
		}

		var text = string.Empty;
		// Sale ends: 2d 12:27:30	OR	Sale ends: 12:27:30
		if (!_isShortMode)
		{
			if (time.Days > 0)
			{
				// Here Math.Floor of TotalDays equals the day count, and the other fields are
				// zero-padded to two digits.
				text = PirateKingStrings.Shop.SaleEnds + string.Format(": {0}d {1:D2}:{2:D2}:{3:D2}", Math.Floor(time.TotalDays), time.Hours, time.Minutes, time.Seconds);
			}
			else
			{
				text = PirateKingStrings.Shop.SaleEnds + string.Format(": {0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
			}

		}


		// 2d 12h OR (60:27:30 with no description)
		// 12:27:30
		// 27:30 OR 27s
		else 
		{
			if (time.Days > 0)
			{
				if (_timerHourDisplayAB)
				{
					// Total hours replace days: 1 day 3 hours 5 minutes 9 seconds shows as
					// 27:05:09.
					text = string.Format("{0}:{1:D2}:{2:D2}", Math.Floor(time.TotalDays) * 24 + time.Hours, time.Minutes, time.Seconds);
				}
				else
				{
					text = string.Format("{0}d {1:D2}h", Math.Floor(time.TotalDays), time.Hours);
				}
			}
			else if (time.Hours > 0)
			{
				text = string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
			}
			else if (time.Minutes > 0)
			{
				text = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
			}
			else
			{
				text = string.Format("{0:D2}s", time.Seconds);
			}
		}

		_text.text = text;
	}

	/// <summary>
	/// This method and OnShrinkComplete hand off to each other, so the pulse loops until
	/// OnTweenComplete is cleared.
	/// </summary>
	private void OnEnlargeComplete()
	{
		_tween.OnTweenComplete = OnShrinkComplete;
		_tween.Play(Vector3.one * SmallScale, ShrinkEnlargeTime, ShrinkEnlargeEase, 0, true);
	}

	private void OnShrinkComplete()
	{
		_tween.OnTweenComplete = OnEnlargeComplete;
		_tween.Play(Vector3.one * BigScale, ShrinkEnlargeTime, ShrinkEnlargeEase, 0, true);
	}

	public void Show()
	{
		if (!IsInit) return;
		_text.enabled = true;
		_timer.Run();
	}

	public void Hide()
	{
		if (!IsInit) return;
		_text.enabled = false;
		_timer.Pause();
	}

	protected void OnDestroy()
	{
		LocalizationManager.OnLocalizeEvent -= LocalizationManagerOnLocalizeEvent;
	}
	#endregion
}
