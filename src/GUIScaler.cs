/*
 * Scales a target transform between zero and FullScale with a ScaleTween, and tracks whether it is
 * visible and whether a hide is under way. Awake picks the target (TargetTransform or this
 * transform) and snaps it to its start scale. Show and Hide drive the tween, and a finished hide
 * ends in OnHideComplete, which clears both flags and raises OnHide.
 */
using UnityEngine;

/// <summary>
/// Component required to scale any object automatically.
/// </summary>
[RequireComponent(typeof(ScaleTween))]
public class GUIScaler : MonoBehaviour
{
	private Transform _target;
	private ScaleTween _tween;
	
	public bool IsHiddenOnStart = true;
	public Vector3 FullScale;
	public float ShowScaleTime = 1.0f;
	public float HideScaleTime = 1.0f;
	public bool IsVisible { get; private set; }
	public bool IsShrinking { get; private set; }
	public Easing.EaseType ShowEase = Easing.EaseType.EaseOutBack;
	public Easing.EaseType HideEase = Easing.EaseType.EaseOutBack;
	
	public Transform TargetTransform;
	private void Awake()
	{
		if (TargetTransform == null)
		{
			_target = transform;
		}
		else
		{
			_target = TargetTransform;	
		}
		
		// The tween is read from the target, not from this object, so a separate TargetTransform
		// needs its own ScaleTween.
		_tween = _target.GetComponent<ScaleTween>();
		if (IsHiddenOnStart)
		{
			_target.localScale = Vector3.zero;
			IsVisible = false;
		}
		else
		{
			_target.localScale = FullScale;
			IsVisible = true;
		}
	}

	public System.Action OnHide;
	
	public System.Collections.IEnumerator Show(JellyTween.TweenCompleteHandler callback = null)
	{
		if (IsVisible && !IsShrinking)
		{
			yield break;
		}
		
		IsVisible = true;
		IsShrinking = false;
		_tween.OnTweenComplete = callback;
		_tween.Play(FullScale, ShowScaleTime, ShowEase);
	}
	
	public void Hide()
	{
		if (!IsVisible)
		{
			return;
		}
		
		if (!gameObject.activeInHierarchy)
		{
			// This scales _target, which is TargetTransform when that is
			// set.
			_target.localScale = Vector3.zero;
			OnHideComplete();
			return;
		}
		
		// IsVisible stays true until OnHideComplete, so while IsShrinking is set a call to Show
		// does not return early and reverses the shrink.
		IsShrinking = true;
		_tween.OnTweenComplete = OnHideComplete;
		_tween.Play(Vector3.zero, HideScaleTime, HideEase);
	}
	
	private void OnHideComplete()
	{
		IsVisible = false;
		IsShrinking = false;
		if (OnHide != null) { OnHide(); }
	}
}
