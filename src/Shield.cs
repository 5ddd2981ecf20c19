/*
 * Drives a shield mesh's appearance. ShowShield swings it in from a -90 degree Z rotation, and
 * FadeShield scales the alpha of the material's _RimColor and _SpecColor between zero and their
 * starting values through a ValueToTween. The hide paths switch off its renderer and the cracks.
 * Awake must run before the others, since it adds the tween components and caches the material and
 * base colors.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Shield : MonoBehaviour
{
    public GameObject ShieldObject;

    public GameObject Cracks;

    public ParticleSystem GlassShatters;

    public float ShieldRotationTime = 0.5f;

    private Hashtable _shieldTweenHT;

    private Vector3 _originalShieldPosition;

    private RotateTween _shieldRotateTween;

    private Material _shieldMat;

    private Color rimColor;
    private Color specColor;        

    private float originalRimAlpha;
    private float originalSpecAlpha; 

    private ValueToTween _valueToTween;

    void Awake()
    {
        Cracks.SetActive(false);
        // Adds 5000 to the cracks material's render queue so it draws later than materials on
        // lower queues.
        Cracks.GetComponent<Renderer>().material.renderQueue += 5000;

        _shieldRotateTween = ShieldObject.AddComponent<RotateTween>();
        _valueToTween = ShieldObject.AddComponent<ValueToTween>();

        // Renderer.material returns this renderer's own material instance, so the color changes
        // affect only this shield.
        _shieldMat = ShieldObject.GetComponent<Renderer>().material;
        rimColor = _shieldMat.GetColor("_RimColor");
        specColor = _shieldMat.GetColor("_SpecColor");

        originalRimAlpha = rimColor.a;
        originalSpecAlpha = specColor.a;

        _valueToTween.OnValueChanged += OnValueChanged;
    }

    public IEnumerator ShowShield()
    {
        // An inactive shield is activated and given until the end of the frame before its renderer
        // and tween are used.
        if (!ShieldObject.activeSelf)
        {
            ShieldObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }
        ShieldObject.GetComponent<Renderer>().enabled = true;
        ShieldObject.transform.localEulerAngles = new Vector3(0,0,-90);

        _shieldRotateTween.Play(Vector3.zero, ShieldRotationTime, Easing.EaseType.easeOutCubic);
    }

    public void FadeInOutShield(float fadeOutTime)
    {
        StartCoroutine(FadeShield(true, fadeOutTime));
    }

    public IEnumerator FadeShield(bool fadeIn, float fadeOutIn = 0)
    {
        if (!ShieldObject.activeSelf)
        {
            ShieldObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        ShieldObject.GetComponent<Renderer>().enabled = true;

        if (fadeIn)
        {
            // Applies the start value at once, so the shield is transparent before the tween's
            // first update.
            _valueToTween.OnValueChanged(0);
            _valueToTween.Play(0, 1, 0.5f, Easing.EaseType.easeOutCubic);
            // Cleared so a fade-in never runs the hide callback that a previous fade-out left on
            // the tween.
            _valueToTween.OnTweenComplete = null;

            // With a positive delay the shield fades back out that many seconds later; zero leaves
            // it visible.
            if (fadeOutIn > 0)
            {
                yield return new WaitForSeconds(fadeOutIn);
                StartCoroutine(FadeShield(false));
            }
        }
        else
        {
            _valueToTween.OnValueChanged(1);
            _valueToTween.Play(1, 0, 0.5f, Easing.EaseType.easeOutCubic);
            _valueToTween.OnTweenComplete = OnTweenComplete;
        }
    }

    void OnTweenComplete()
    {
        ShieldObject.GetComponent<Renderer>().enabled = false;
        Cracks.SetActive(false);
    }

    private void OnValueChanged(float currentValue)
    {
        var rC = rimColor;
        // Example: a base rim alpha of 0.8 at tween value 0.5 gives 0.4.
        rC.a = Mathf.Lerp(0, rimColor.a, currentValue);

        var sC = specColor;
        sC.a = Mathf.Lerp(0, specColor.a, currentValue);

        _shieldMat.SetColor("_RimColor", rC);
        _shieldMat.SetColor("_SpecColor", sC);
    }

    public void HideShield()
    {
        ShieldObject.GetComponent<Renderer>().enabled = false;
        Cracks.SetActive(false);
    }

	public IEnumerator PlayHideAnimaiton() 
	{
		// When the object is inactive in the hierarchy the shield hides at once; otherwise it
		// hides after six seconds.
		if(!gameObject.activeInHierarchy)
		{
			HideShield();
			yield break;
		}

		yield return new WaitForSeconds(6);
		HideShield();
	}
}
