/*
 * Fades a renderer's alpha through a tween added to the same object. Init must run first: it
 * creates the tween, routes its updates to UpdateAlpha and caches the material and colour that
 * later calls reuse.
 */
using UnityEngine;

public class WheelBlurEffect : MonoBehaviour
{
	private ValueToTween _valueTween;

	private Material _material;
	private Color _color;
	public void Init()
	{
		_valueTween           = gameObject.AddComponent<ValueToTween>();
		_valueTween.OnValueChanged = UpdateAlpha;
		_material = GetComponent<Renderer>().material;
		_color                = _material.color;
		GetComponent<Renderer>().material.renderQueue += 20;
	}

	public void ResetAlpha()
	{
		UpdateAlpha(0);
		_valueTween.Stop();
	}

	public void Fade(float endFade, float fadeTime, Easing.EaseType easeType = Easing.EaseType.Linear, float newDelay = 0 )
	{
		// The fade starts from the cached alpha, which UpdateAlpha keeps equal to the last value
		// written, so a new fade continues from the current level.
		_valueTween.Play(_color.a, endFade, fadeTime,easeType, newDelay);	
	}
	
	private void UpdateAlpha(float alpha)
	{
		_color.a = alpha; 		
		_material.color = _color;
	}

	public void SetColor(Color color)
	{
		// Only the cache changes: the material shows the new colour on the next alpha update, and
		// its alpha becomes the start of the next fade.
		this._color= color;
	}
}
