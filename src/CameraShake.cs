/*
 * Shakes the object's local rotation with random jitter that decays each frame, then restores the
 * saved pose. Shake saves the origin only when not already shaking, so overlapping calls still
 * return to the pose from before the shake. Update runs only while the component is enabled and
 * disables it once intensity drops to zero or below.
 */
using System;
using UnityEngine;

public class CameraShake : JellySingleton<CameraShake, CameraShake>
{
	public override void Init()
	{
		_transform = this.transform;
		enabled = false;
	}
	
	public Transform MyTransform
	{
		get
		{
			if( _transform == null )
			{
				_transform = this.transform;
			}
			
			return _transform;
		}
	}

	private Vector3 originPosition;
	private Quaternion originRotation;
	private Transform _transform;
	private float shake_decay;
	private float shake_intensity;

	public bool IsShaking
	{
		get { return shake_intensity > 0; }
	}

	void Update()
	{
		if (IsShaking)
		{
			// Jitter is added straight to the raw quaternion components, each by at most 0.2 times
			// the intensity.
			MyTransform.localRotation = new Quaternion(originRotation.x + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .2f,
				originRotation.y + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .2f,
				originRotation.z + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .2f,
				originRotation.w + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .2f);

			// Decay is applied per frame, so the defaults 0.3 and 0.008 give about 38 shaking
			// frames.
			shake_intensity -= shake_decay;
		}
		else
		{
			MyTransform.localPosition = originPosition;
			MyTransform.localRotation = originRotation;
			enabled = false;
		}
	}

	public void Shake(float shakeIntensity = 0.3f, float shakeDecay = 0.008f)
	{
		if (!IsShaking)
		{
			originPosition = MyTransform.localPosition;
			originRotation = MyTransform.localRotation;
		}

		shake_intensity = shakeIntensity;
		shake_decay = shakeDecay;

		enabled = true;
	}

	public void Stop()
	{
		shake_intensity = 0;
		shake_decay = 0;

		MyTransform.localPosition = originPosition;
		MyTransform.localRotation = originRotation;

		enabled = false;
	}
}
