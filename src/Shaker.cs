using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes its transform around its resting local position with a quickly decaying amplitude.
/// </summary>
public class Shaker : MonoBehaviour
{
    public float Duration = 0.3f;

    private bool _isShaking;
    private Vector3 _restPosition;

    /// <summary>
    /// Starts a shake of the given amplitude (in local units); a shake already running restarts
    /// from the same resting position.
    /// </summary>
    public void Shake(float amplitude)
    {
        if (!_isShaking)
        {
            _restPosition = transform.localPosition;
        }
        StopAllCoroutines();
        StartCoroutine(ShakeRoutine(amplitude));
    }

    private IEnumerator ShakeRoutine(float amplitude)
    {
        _isShaking = true;
        float elapsed = 0f;
        while (elapsed < Duration)
        {
            float strength = amplitude * (1f - elapsed / Duration);
            transform.localPosition = _restPosition + new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0f);
            yield return null;
            elapsed += Time.deltaTime;
        }
        transform.localPosition = _restPosition;
        _isShaking = false;
    }
}
