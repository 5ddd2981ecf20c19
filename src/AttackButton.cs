/*
 * Places one attack button over its item on the attack island and hides it when that item is empty
 * or destroyed. Awake caches the starting depth and hooks the scale tween's completion callback.
 * Show records the requested visibility, places the button, pushes it clear of other active
 * buttons and plays the tween. The completion callback turns the object off once a hide tween
 * ends.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof (ScaleTween))]
public class AttackButton : MonoBehaviour
{
    public IslandItemType Type;

    public tk2dSprite Sprite;

    /// <summary>
    /// Restored after repositioning, so moving to a GUI point keeps the button's starting depth.
    /// </summary>
    private float _originalZ;
    private ScaleTween _scaleTween;
    private bool _isVisible;

    private void Awake()
    {
        _originalZ = transform.position.z;
        _scaleTween = GetComponent<ScaleTween>();
        _scaleTween.OnTweenComplete = OnTweenComplete;
    }

    private void OnTweenComplete()
    {
        // A hide ends at zero scale and then deactivates the object; a show leaves it active.
        if (!_isVisible)
        {
            gameObject.SetActive(false);
        }
    }

    public IEnumerator Show(bool isVisible)
    {
        _isVisible = isVisible;

        var item = JellySingletonHolder<IslandManager, IslandManager>.Instance.AttackIsland[Type];

        // An empty or destroyed item turns the button off at once, with no sound and no tween.
        if (item.CurrentState == ItemContainerBase.ItemState.Empty ||
            item.CurrentState == ItemContainerBase.ItemState.Destroyed)
        {
            gameObject.SetActive(false);
            yield break;
        }

        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.StealNumberPop, false,
            Random.Range(0.8f, 1.2f));
        gameObject.SetActive(true);

        if (isVisible)
        {
            var buttonBounds = Sprite.GetBounds();
            var buttonDiameter = buttonBounds.size.x;
            var buttonRadius = buttonBounds.extents.x;

            var pos = CameraManager.WorldPointToGUIPoint(item.MidPoint);
            // Lift by the radius so the button sits above the item's midpoint. Example: a sprite
            // 40 wide gives radius 20, so y rises by 20.
            pos.y += buttonRadius;

            transform.position = pos;

            // overlap testing
            foreach (var innerButton in JellySingletonHolder<AttackButtons, AttackButtons>.Instance.Buttons)
            {
                // Only other button types that are currently active can push this one.
                if (innerButton.Type == Type || !innerButton.gameObject.activeSelf)
                {
                    continue;
                }

                // Step along the item's up vector until the centres are at least one diameter
                // apart.
                while (Vector2.Distance(transform.localPosition, innerButton.transform.localPosition) < buttonDiameter)
                {
                    transform.localPosition += item.transform.up;
                }
            }

            transform.SetPositionZ(_originalZ);
        }

        _scaleTween.Play(isVisible ? Vector3.one : Vector3.zero);
        // The 0.15 s wait paces the caller, which shows buttons one after another.
        yield return new WaitForSeconds(0.15f);
    }
}
