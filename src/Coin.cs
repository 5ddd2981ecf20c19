using System.Collections;
using UnityEngine;

/// <summary>
/// A slot machine token (a stacked one or the daily free one); inserting it plays its drop into
/// the slot.
/// </summary>
public class Coin : MonoBehaviour
{
    public string InsertAnimationName = "Insert Coin";
    public float InsertTime = 0.5f;

    private Vector3 _restPosition;
    private bool _didStoreRest;

    public float GetAnimationLength()
    {
        return InsertTime;
    }

    /// <summary>
    /// Coroutine: the coin drops into the slot and hides.
    /// </summary>
    public IEnumerator InsertCoin()
    {
        _restPosition = transform.localPosition;
        _didStoreRest = true;
        var animation = GetComponent<Animation>();
        if (animation != null)
        {
            animation.Play(InsertAnimationName);
        }
        SlotMachine.Instance.PlayInsertCoinSound();
        yield return new WaitForSeconds(GetAnimationLength());
        if (this)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Puts a coin left in the slot back where it was, ready to insert again.
    /// </summary>
    public void ResetState()
    {
        if (_didStoreRest)
        {
            transform.localPosition = _restPosition;
        }
        gameObject.SetActive(true);
    }
}
