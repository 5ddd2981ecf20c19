using System;

using UnityEngine;

/// <summary>
/// Turns a quick press and release of the primary mouse button or touch into a single swipe
/// direction event.
/// </summary>
public class SwipeManager : JellySingleton<SwipeManager, SwipeManager> 
{
	#region Fields

	public Action<SwipeDirection> OnSwipe;

	/// <summary>
	/// Gets or sets the maximum swipe time.
	/// </summary>
	public float SwipeMaxTime = 0.5f;

	/// <summary>
	/// Gets or sets the minimum magnitude of the swipe direction vector.
	/// </summary>
	public float MinSwipeMagnitude = 100;

	/// <summary>
	/// The minimum dot product between the swipe direction and an axis, a value between 0 and 1.
	/// The higher this value is, the stricter the swipe is. Set to 1 to allow up, down, left or right swipes only.
	/// </summary>
	public float SwipeMinDotProduct = 0.8f;

	private float _clickTime;
	private Vector3 _click;
	#endregion
	#region Implementations

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			_clickTime = Time.time;
			_click = Input.mousePosition;
		}
		else if (Input.GetMouseButtonUp(0) && (Time.time - _clickTime) <= SwipeMaxTime)
		{
			Vector3 swipeDirection = Input.mousePosition - _click;
			// Short movements below MinSwipeMagnitude pixels are treated as taps.
			if (swipeDirection.magnitude < MinSwipeMagnitude) return;
			swipeDirection.Normalize();

			// Vertical is tested first; with the default 0.8, a diagonal near 45 degrees (dot
			// about 0.71) matches neither axis and raises nothing.
			float up = Vector3.Dot(Vector3.up, swipeDirection);
			if (up >= SwipeMinDotProduct)
			{
				RaiseSwipeEvent(SwipeDirection.Up);
				return;
			}
			else if (up <= -SwipeMinDotProduct)
			{
				RaiseSwipeEvent(SwipeDirection.Down);
				return;
			}

			float right = Vector3.Dot(Vector3.right, swipeDirection);
			if (right >= SwipeMinDotProduct)
			{
				RaiseSwipeEvent(SwipeDirection.Right);
				return;
			}
			else if (right <= -SwipeMinDotProduct)
			{
				RaiseSwipeEvent(SwipeDirection.Left);
				return;
			}
		}
	}

    private void RaiseSwipeEvent(SwipeDirection direction)
    {
        // No event is raised when nothing is subscribed.
        if (OnSwipe != null)
        {
            OnSwipe(direction);
        }
    }

    public override void Init()
    {
        
    }

	#endregion

    public enum SwipeDirection
    {
        Up,
        Down,
        Left,
        Right,
    }
}
