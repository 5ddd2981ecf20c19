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

	public bool IsInserted { get; private set; }

	public float GetAnimationLength()
	{
		return InsertTime;
	}

	/// <summary>
	/// Coroutine: the coin drops into the slot and hides.
	/// </summary>
	public IEnumerator InsertCoin()
	{
		var animation = GetComponent<Animation>();
		if (animation != null)
		{
			animation.Play(InsertAnimationName);
		}
		SlotMachine.Instance.PlayInsertCoinSound();
		yield return new WaitForSeconds(GetAnimationLength());
		IsInserted = true;
		if (this)
		{
			gameObject.SetActive(false);
		}
	}
}
