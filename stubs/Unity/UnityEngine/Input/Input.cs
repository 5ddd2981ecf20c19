// Stand-in for the Unity engine (UnityEngine): Input driven by the host's simulated taps, swipes and key presses, and Physics
// raycasts that hit the tapped object's collider while its tap is in progress.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class Input
	{
		// One queued press: a tap on a target, a swipe or a key. Each takes two frames: down, then up.
		sealed class Press
		{
			public GameObject target;
			public bool tap, swipe;
			public Vector3 from, to;
			public KeyCode key;
			public bool down;
			public float hold, upAt;
		}

		static readonly Queue<Press> _queue = new Queue<Press>();
		static Press _current;
		static bool _mouseDown, _mouseUp, _mouseHeld, _keyDown, _keyUp;

		// The press state advances once per frame, at the frame's start; an engine reset clears it.
		static Input()
		{
			EngineHost.OnFrame += Step;
			EngineHost.OnReset += Reset;
		}

		public static Vector3 mousePosition { get; private set; }

		public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;
		public static bool GetMouseButtonUp(int button) => button == 0 && _mouseUp;
		public static bool GetKeyDown(KeyCode key) => _keyDown && _current.key == key;
		public static bool GetKeyUp(KeyCode key) => _keyUp && _current.key == key;

		// Host side (not Unity API). Tap: next frame the button goes down over the target, the frame
		// after it comes up; uGUI pointer handlers on the target (Button.onClick among them) are called.
		public static void Tap(GameObject target)
		{
			if (target == null)
				throw new ArgumentNullException(nameof(target));
			lock (_queue)
				_queue.Enqueue(new Press { target = target, tap = true });
		}

		// Host side: a long press, held down over the target for that many seconds (game clock), then up.
		public static void Hold(GameObject target, float seconds)
		{
			if (target == null)
				throw new ArgumentNullException(nameof(target));
			lock (_queue)
				_queue.Enqueue(new Press { target = target, tap = true, hold = seconds });
		}

		// Host side: a swipe, down at one screen position and up at the other the next frame, over no object.
		public static void Swipe(Vector3 from, Vector3 to)
		{
			lock (_queue)
				_queue.Enqueue(new Press { tap = true, swipe = true, from = from, to = to });
		}

		// Host side: one frame down, the next frame up. The Android back button is KeyCode.Escape.
		public static void PressKey(KeyCode key)
		{
			lock (_queue)
				_queue.Enqueue(new Press { key = key });
		}

		// Host side: true while no press is queued or under way.
		public static bool Idle { get { lock (_queue) return _current == null && _queue.Count == 0; } }

		// Host side: forget queued presses and the current one.
		public static void Reset()
		{
			lock (_queue)
				_queue.Clear();
			_current = null;
			_mouseDown = _mouseUp = _mouseHeld = _keyDown = _keyUp = false;
		}

		// Host side: an object a finger can't hit, inactive or scaled to zero (itself or a parent).
		public static bool IsHidden(GameObject target)
		{
			var scale = target.transform.lossyScale;
			return !target.activeInHierarchy || scale.x == 0f || scale.y == 0f || scale.z == 0f;
		}

		// The target of the tap under way, for Physics.Raycast.
		internal static GameObject TapTarget => _mouseDown || _mouseHeld || _mouseUp ? _current?.target : null;

		static void Step()
		{
			_mouseDown = _mouseUp = _keyDown = _keyUp = false;
			if (_current != null && _current.down)
			{
				_mouseHeld = _current.tap && Time.unscaledTime < _current.upAt;
				if (_mouseHeld)
					return;
				_current.down = false;
				if (!_current.tap)
					_keyUp = true;
				else
				{
					if (_current.swipe)
						mousePosition = _current.to;
					_mouseUp = true;
					SendClick(_current.target);
				}
				return;
			}
			lock (_queue)
				_current = _queue.Count > 0 ? _queue.Dequeue() : null;
			if (_current == null)
				return;
			_current.down = true;
			_current.upAt = Time.unscaledTime + _current.hold;
			if (!_current.tap)
			{
				_keyDown = true;
				return;
			}
			// A destroyed target still yields its press, at the last position.
			if (_current.swipe)
				mousePosition = _current.from;
			else if (_current.target != null)
				mousePosition = _current.target.transform.position;
			_mouseDown = true;
		}

		// The click goes to the target's own components when no event system is switched off.
		static void SendClick(GameObject target)
		{
			if (target == null || !target.activeInHierarchy)
				return;
			var system = EventSystem.current;
			if (system != null && !system.isActiveAndEnabled)
				return;
			var data = new PointerEventData(system) { position = mousePosition, pressPosition = mousePosition };
			foreach (var c in target.GetComponents<Component>())
				if (c != null && !(c is Behaviour b && !b.isActiveAndEnabled))
					(c as IPointerClickHandler)?.OnPointerClick(data);
		}
	}

	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}

		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider collider { get; internal set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds => new Bounds(transform.position + center, size);
	}

	// No geometry: a ray hits only the object being tapped (host Input.Tap), while its tap is under way,
	// if it is not hidden, has an enabled collider and its layer is in the mask.
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
			=> Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			var target = Input.TapTarget;
			if (target == null || Input.IsHidden(target) || (layerMask & (1 << target.layer)) == 0)
				return false;
			var collider = target.GetComponent<Collider>();
			if (collider == null || !collider.enabled)
				return false;
			var point = target.transform.position;
			hitInfo = new RaycastHit { collider = collider, point = point, normal = -direction.normalized };
			return true;
		}
	}
}
