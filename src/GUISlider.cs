using UnityEngine;

/// <summary>
/// Required component to easily control a GUI by sliding it in and out.
/// </summary>
[RequireComponent(typeof(MoveTween))]
public class GUISlider : MonoBehaviour
{
	public GameObject TargetObject;
	private MoveTween _moveTween;
	private GameObject _target;
	private Vector3 _startPos;	
	
	public Vector3 OutDistance;
	private Vector3 _outPos;
	
	public bool IsHiddenOnStart = true;
	public bool IsVisible { get; private set; }
	public float SlideTime = 1.0f;
	public Easing.EaseType Ease = Easing.EaseType.EaseOutBack;
	
	private void Awake()
	{
		// Before GameManager is set up the slider keeps its default state and _target stays null,
		// so SlideIn only runs the callback and SlideOut does nothing.
		if (!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit) { return; }
		
		_target = TargetObject == null ? gameObject : TargetObject;
		_startPos = _target.transform.localPosition;
		// The hidden position is an offset from the start position, e.g. start (0,0,0) with
		// OutDistance (0,-500,0) gives (0,-500,0).
		_outPos = _startPos + OutDistance;
		
		_moveTween = GetComponent<MoveTween>();
		if (IsHiddenOnStart)
		{
			IsVisible = false;
			// This sets the local position of _target to its hidden position.
			_target.transform.localPosition = _outPos;
		}
		else
		{
			IsVisible = true;
		}
	}

	public void SlideIn(JellyTween.TweenCompleteHandler callback = null)
	{
		// check if gameobject is destroyed
		if (_target == null)
		{
			// The callback still runs so a caller waiting on it is not left stuck.
			if (callback != null) { callback(); }
			return;
		}
		
		// check if already on
		if (IsVisible) { return; }
		
		// check if non-present
		if (!this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(true);
		}

		IsVisible = true;
		_moveTween.OnTweenComplete = callback;
		Vector3JellyTween.Play<MoveTween>(_target, _startPos, SlideTime, Ease, 0f, true);
	}

	public void SlideOut(bool animate = true)
	{
		// check if gameobject is destroyed
		if (_target == null)
		{
			return;
		}
		
		// check if already off
		if (!IsVisible) { return; }

		IsVisible = false;
		_moveTween.OnTweenComplete = OnSlideOut;
		// With animate false the tween runs in zero time, yet OnSlideOut still deactivates the
		// object through the callback.
		Vector3JellyTween.Play<MoveTween>(_target, _outPos, animate ? SlideTime : 0.0f, Ease, 0f, true);
	}
	
	/// <summary>
	/// Subclasses may override what happens after sliding out; by default the object is turned off.
	/// </summary>
	protected virtual void OnSlideOut()
	{
		gameObject.SetActive(false);
	}
}
