/*
 * Moves the object back and forth between its start and an offset position without end. Each
 * tween's completion callback starts the tween in the other direction.
 */
using UnityEngine;

[RequireComponent(typeof (MoveTween))]
public class BobbingObject : MonoBehaviour
{
    public Vector3 TargetPosition = new Vector3(0, 2f, 0);
    public float Speed = 0.5f;

    private MoveTween _moveTween;
    private Vector3 _initialPosition;

    private void Start()
    {
        _initialPosition = transform.localPosition;
        // Turns the inspector offset into an absolute position. Example: start (1,0,0) plus the
        // default (0,2,0) gives (1,2,0).
        TargetPosition += _initialPosition;

        _moveTween = GetComponent<MoveTween>();

        MoveToTarget();
    }

    private void MoveToTarget()
    {
        _moveTween.OnTweenComplete = Return;
        _moveTween.Play(TargetPosition,  Speed, Easing.EaseType.EaseOutSine, 0, true);
    }

    private void Return()
    {
        _moveTween.OnTweenComplete = MoveToTarget;
        _moveTween.Play(_initialPosition, Speed, Easing.EaseType.EaseOutSine, 0, true);
    }
}
