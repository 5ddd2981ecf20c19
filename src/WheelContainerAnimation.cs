/*
 * Spins the wheel container about its z axis. SetRoationBySlot picks a stop and jumps the rotation
 * to the slot's angle plus the stop's extra turn. ResetExtraAngle then tweens that extra turn
 * away, so the wheel settles on the slot. A stop is either forced by name or drawn at random by
 * weight, and some stops are reserved for special economy types. Init and ApplyEconomy must both
 * run before a slot is set, because the tween, the segment count and the slot types are read
 * there.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class WheelContainerAnimation : MonoBehaviour
{
	/// <summary>
	/// The speed factor multiplies a stop's tween duration, and SetSpeedFactor clamps it between
	/// these bounds.
	/// </summary>
	private const float MIN_SPEED_FACTOR = 0.05f;
	private const float MAX_SPEED_FACTOR = 2f;
	
	[SerializeField] [FormerlySerializedAs("WheelStops")] private WheelStop[] _wheelStops = new WheelStop[8];
	[SerializeField] private System.Collections.Generic.List<WheelEconomyType> _specialEconomyTypes;
	[SerializeField] private WheelStop _defaultWheelStop;
	
	private string _specificStopName;
	private WheelEconomy   _wheelEconomy;
	private WheelStop      _nextWheelStop;
	private ValueToTween   _valueTween;
	
	private float _speedFactor = 1f;

	public void Init(WheelEconomy economy)
	{
		_valueTween           = gameObject.AddComponent<ValueToTween>();
		_valueTween.OnValueChanged = UpdateRotation;
		// When the settle tween finishes, control passes to the wheel singleton's handler.
		_valueTween.OnTweenComplete = JellySingletonHolder<IWheel, Wheel>.Instance.WheelValueTweenHandler;
		_nextWheelStop        = _wheelStops[0];
	}

	public void LockOnSpecificStop(string stopName)
	{
		_specificStopName = stopName;
	}
	
	public void ClearStopLock()
	{
		_specificStopName = null;
	}
	
	public void SetSpeedFactor(float f)
	{
		// Example: 5 becomes 2 and 0 becomes 0.05.
		_speedFactor = Mathf.Clamp(f, MIN_SPEED_FACTOR, MAX_SPEED_FACTOR );
	}
	
	public void ApplyEconomy(WheelEconomy economy)
	{
		_wheelEconomy = economy;
	}

	public void SetRoationBySlot(int slotId)
	{
		_nextWheelStop = ChooseWheelStop(slotId);
		if (_nextWheelStop.UseSFX)
		{
			JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(_nextWheelStop.AdditionalSFX);
		}
		var wheelEulerAngles = transform.localEulerAngles;
		// Example: with 8 segments, slot 3 and a stop Angle of 720, z becomes -135 + 720 = 585
		// degrees before the settle tween.
		wheelEulerAngles.z = ReturnEndAngle(slotId) + ReturnExtraAngle();
		transform.localEulerAngles = wheelEulerAngles;
	}

	private int CalculateTotalRandomWheelStopsWeight()
	{
		int weight = 0;
		foreach (var wheelStop in _wheelStops)
		{
			if (!wheelStop.ExcludeFromRandomSelection)
			{
				weight += wheelStop.Weight;
			}
		}
		return weight;
	}
	
	private WheelStop ChooseWheelStop(int slotId)
	{
		// A locked name wins over the random choice and can pick a stop that is excluded from
		// random selection; the first stop with a matching name is used.
		if (_specificStopName != null)
		{
			foreach (var wheelStop in _wheelStops)
			{
				if (wheelStop.Name == _specificStopName)
				{
					return wheelStop;
				}
			}
			Debugger.Log("WheelContainerAnimation: Cannot find specific stop with name "+_specificStopName, Debugger.LogLevelType.Error);
			return _defaultWheelStop;
		}
		return ChooseRandomWheelStop(slotId);
	}
	
	private WheelStop ChooseRandomWheelStop(int slotId)
	{
		// Random.Range with int bounds excludes the maximum, so choice lies between 0 and the
		// total non-excluded weight minus 1.
		var choice = UnityEngine.Random.Range(0, CalculateTotalRandomWheelStopsWeight());
		var selectedWheelEconomyType =_wheelEconomy.GetEconomyForSlot(slotId).EconomyType;
		var isSpecialSegment  = _specialEconomyTypes.Contains(selectedWheelEconomyType);
		var index = 0;
		foreach (var wheelStop in _wheelStops)
		{
			if (wheelStop.ExcludeFromRandomSelection)
			{
				continue;
			}
			// An unavailable stop still consumes its weight, so its share falls to the next
			// available stop or, if none follows, to the default. Example: weights 5, 3 (special
			// only) and 2 on a plain slot give choices 0-4 to the first stop and 5-9 to the third.
			var availableForAssignment = (!wheelStop.SpecialOnly || isSpecialSegment);
			var isChosenAsWheelStop = availableForAssignment && choice < wheelStop.Weight;
			if (isChosenAsWheelStop)
			{
				return wheelStop;
			}
			choice -= wheelStop.Weight;
			++index;
		}
		return _defaultWheelStop;
	}

	public void ResetExtraAngle(float FinalSpinLength)
	{
		// Tweens from the current z back by the stop's Angle, taking Speed times the speed factor,
		// after the stop's Delay. Unity reads z back normalised to 0-360, so the end value can
		// differ from the slot angle by whole turns.
		_valueTween.Play(transform.localEulerAngles.z, (transform.localEulerAngles.z - ReturnExtraAngle()),
		                 _nextWheelStop.Speed * _speedFactor , _nextWheelStop.Ease,_nextWheelStop.Delay);

	}

	private void UpdateRotation(float currentValue)
	{
		transform.localEulerAngles = new Vector3(0f, 0f, currentValue);
	}
	
	private float ReturnEndAngle(int index)
	{
		// Segments are spaced evenly, and slot i ends at -i*360/count degrees; for example, slot 2
		// of 8 ends at -90.
		return index*360f/_wheelEconomy.SegmentCount*-1f;
	}
	
	private int ReturnExtraAngle()
	{
		return _nextWheelStop.Angle;
	}
}
