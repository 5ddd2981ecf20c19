using System.Collections;
using Smackware.Promises;
using UnityEngine;

/// <summary>
/// Hides the wheel's base with the old skin and shows it again with the new one during a wheel
/// switch.
/// </summary>
public class WheelBaseSwitchAnimator : MonoBehaviour
{
    /// <summary>
    /// HidePromise settles when the old base is hidden, ShowPromise when the new one is shown.
    /// </summary>
    public class WheelBaseSwitchAnimationPromises
    {
        public Promise HidePromise = new Promise();
        public Promise ShowPromise = new Promise();
    }

    [SerializeField] private float _hideDuration = 0.2f;
    [SerializeField] private float _showDuration = 0.2f;

    public WheelBaseSwitchAnimationPromises AnimateSwitch(Texture2D wheelTexture, Texture2D topDecalsTexture)
    {
        var promises = new WheelBaseSwitchAnimationPromises();
        StartCoroutine(Animate(promises));
        return promises;
    }

    private IEnumerator Animate(WheelBaseSwitchAnimationPromises promises)
    {
        yield return new WaitForSeconds(_hideDuration);
        promises.HidePromise.Succeed();
        yield return new WaitForSeconds(_showDuration);
        promises.ShowPromise.Succeed();
    }
}
