/*
 * Drives one wheel effect through the legacy Animation component on the same object, which each
 * method fetches on every call. The local position, rotation and scale are recorded once, on Start
 * or on the first reset. Resetting uses them to put the object back exactly and then hides it.
 * Playing shows the object and starts its clip.
 */
using UnityEngine;
using System.Collections;

public class WheelAnimation : MonoBehaviour
{	
	protected Vector3 _initialPosition;
	protected Vector3 _initialRotation;
	protected Vector3 _initialScale;
			
	bool _initialized = false;
	
	protected virtual void Start ()
	{
		Initialize();
	}
	
	private void Initialize ()
	{
		// The guard keeps the first captured pose, so a later reset never records a moved
		// transform as the starting pose.
		if (_initialized)
			return;
		
		_initialPosition = transform.localPosition;
		_initialRotation = transform.localEulerAngles;
		_initialScale    = transform.localScale;
		_initialized     = true;
	}
	
	/// <summary>
	/// Reset the animation of the game object.
	/// </summary>
	public virtual void ResetAnimation ()
	{
		if (!_initialized)
			Initialize();
		
		GetComponent<Animation>().Rewind();
		transform.localPosition = _initialPosition;
		transform.localEulerAngles = _initialRotation;
		transform.localScale = _initialScale;
		gameObject.SetActive(false);
	}
	
	public virtual bool IsPlaying ()
	{
		return GetComponent<Animation>().isPlaying;
	}
	
	public virtual float GetAnimationLength ()
	{
		return GetComponent<Animation>().clip.length;
	}
	
	public virtual IEnumerator Play ()
	{
		gameObject.SetActive(true);
		GetComponent<Animation>().Play();
		yield break;
	}
}
