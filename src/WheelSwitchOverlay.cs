using System.Collections;
using Smackware.Promises;
using UnityEngine;

/// <summary>
/// A copy of the wheel shown while the wheel is re-skinned for a new island: the emphasised slot
/// changes from the old economy to the new one, then the whole overlay fades.
/// </summary>
public class WheelSwitchOverlay : MonoBehaviour
{
    /// <summary>
    /// SliceSwitchPromise settles when the slices change, FullAnimationPromise at the end.
    /// </summary>
    public class SegmentSwitchPromises
    {
        public Promise SliceSwitchPromise = new Promise();
        public Promise FullAnimationPromise = new Promise();
    }

    [SerializeField] private float _sliceSwitchDelay = 0.3f;
    [SerializeField] private float _fadeDuration = 0.3f;

    public SegmentSwitchPromises AnimateSwitch(int emphasizedSlot, WheelEconomy fromEconomy, WheelEconomy toEconomy,
        Texture2D fromSkin, Texture2D toSkin)
    {
        var promises = new SegmentSwitchPromises();
        gameObject.SetActive(true);
        StartCoroutine(Animate(emphasizedSlot, promises));
        return promises;
    }

    private IEnumerator Animate(int emphasizedSlot, SegmentSwitchPromises promises)
    {
        yield return new WaitForSeconds(_sliceSwitchDelay);
        Debug.Log("Wheel switch: slot " + emphasizedSlot + " changes to the new island's wheel");
        promises.SliceSwitchPromise.Succeed();
        yield return new WaitForSeconds(_fadeDuration);
        gameObject.SetActive(false);
        promises.FullAnimationPromise.Succeed();
    }
}
