/*
 * Holds the object's world y at the height it had in Start on every frame, leaving x and z free to
 * move.
 */
using UnityEngine;

public class FrontWaterBinding : MonoBehaviour
{
    private float _initialYaxis;

    private void Start()
    {
        _initialYaxis = transform.position.y;
    }

    private void Update()
    {
        if (transform.position.y == _initialYaxis)
        {
            return;
        }

        Vector3 correctedPosition = transform.position;
        correctedPosition.y = _initialYaxis;

        transform.position = correctedPosition;
    }
}
