/*
 * Fades a renderer's alpha along an animation curve. A tween runs from curve time 0 to the time of
 * the curve's last key over AnimationLength seconds. Each tween value is then looked up on the
 * curve to set the alpha.
 */
using UnityEngine;

public class WheelSlotGlow : MonoBehaviour 
{
	public AnimationCurve GlowEffect;
	public float AnimationLength = 1;

	private Material _glowMaterial;
	private Color _matColor;
	private ValueToTween _valueTween;
	private float _finalValue;

	void Start () 
	{
		_glowMaterial = GetComponent<Renderer>().material;
		_matColor = _glowMaterial.color;

		_finalValue = GlowEffect.keys[GlowEffect.length - 1].time;
		_valueTween = gameObject.AddComponent<ValueToTween>();
		_valueTween.OnValueChanged += OnValueChanged;
	}

	private void OnValueChanged(float currentValue)
	{
		_matColor.a = GlowEffect.Evaluate(currentValue);
		_glowMaterial.color = _matColor;
	}

	public void PlayGlowAnimation()
	{
		_valueTween.Play(0, _finalValue, AnimationLength, Easing.EaseType.Linear, 0);
	}

	public void ResetGlow()
	{
		_valueTween.Stop();
		// Tween values are still read as curve times, so this plays the curve back from a time
		// equal to the current alpha down to time 0 over 0.2 seconds.
		_valueTween.Play(_matColor.a,0,0.2f,Easing.EaseType.Linear, 0);
	}
}
