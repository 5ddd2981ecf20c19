// Stand-in for iTween: MoveTo/RotateTo tweens run as a component on the engine's frame clock (display only).
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Reads the keys "position", "path" (Vector3[], followed in straight segments), "rotation", "time",
/// "delay", "easetype" and "islocal". Destroying the component stops its tween.
/// </summary>
public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only linear and easeOutQuad exist here; iTween's EaseType offers many more curves.
	/// </summary>
	public enum EaseType
	{
		linear,
		easeOutQuad
	}

	Vector3[] _points;
	bool _rotate;
	bool _local;
	float _time;
	float _delay;
	EaseType _ease;
	float _elapsed;
	Action _tick;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		var t = Begin(target, args, false);
		Vector3 from = t._local ? target.transform.localPosition : target.transform.position;
		if (args["path"] is Vector3[] path && path.Length > 0)
		{
			t._points = path;
		}
		else
		{
			t._points = new[] { from, args["position"] is Vector3 p ? p : from };
		}
		t.Run();
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		var t = Begin(target, args, true);
		Vector3 from = t._local ? target.transform.localEulerAngles : target.transform.eulerAngles;
		Vector3 to = args["rotation"] is Vector3 r ? r : from;
		// Each axis turns the short way round.
		t._points = new[] { from, from + new Vector3(Turn(from.x, to.x), Turn(from.y, to.y), Turn(from.z, to.z)) };
		t.Run();
	}

	static iTween Begin(GameObject target, Hashtable args, bool rotate)
	{
		var t = target.AddComponent<iTween>();
		t._rotate = rotate;
		t._local = args["islocal"] is bool b && b;
		t._time = args["time"] != null ? Convert.ToSingle(args["time"]) : 1f;
		t._delay = args["delay"] != null ? Convert.ToSingle(args["delay"]) : 0f;
		// With no easetype the stub eases out quadratically, unlike iTween, whose default is
		// easeOutExpo.
		t._ease = args["easetype"] is EaseType e ? e : EaseType.easeOutQuad;
		return t;
	}

	static float Turn(float from, float to)
	{
		float d = (to - from) % 360f;
		return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
	}

	void Run()
	{
		_tick = () =>
		{
			if (this == null)
			{
				EngineHost.OnFrame -= _tick;
				return;
			}
			_elapsed += Time.deltaTime;
			float t = _time <= 0f ? 1f : Mathf.Clamp01((_elapsed - _delay) / _time);
			if (_elapsed < _delay)
			{
				return;
			}
			Apply(Ease(t));
			if (t >= 1f)
			{
				EngineHost.OnFrame -= _tick;
				Destroy(this);
			}
		};
		EngineHost.OnFrame += _tick;
	}

	float Ease(float t) => _ease == EaseType.easeOutQuad ? -t * (t - 2f) : t;

	void Apply(float t)
	{
		float f = t * (_points.Length - 1);
		int i = Math.Min((int)f, _points.Length - 2);
		Vector3 v = _points.Length == 1 ? _points[0] : Vector3.Lerp(_points[i], _points[i + 1], f - i);
		var tr = transform;
		if (_rotate)
		{
			if (_local)
			{
				tr.localEulerAngles = v;
			}
			else
			{
				tr.eulerAngles = v;
			}
		}
		else if (_local)
		{
			tr.localPosition = v;
		}
		else
		{
			tr.position = v;
		}
	}
}
