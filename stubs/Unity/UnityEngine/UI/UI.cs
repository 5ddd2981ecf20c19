// Stand-in for the Unity engine (UnityEngine.UI and the canvas types): widgets hold their values; clicks and value changes raise their events.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
		public bool overrideSorting { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool blocksRaycasts { get; set; } = true;
		public bool interactable { get; set; } = true;
	}

	public struct UIVertex
	{
		public Color32 color;
		public Vector2 uv1;
		public Vector4 tangent;
	}
}

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		readonly List<UIVertex> _vertices = new List<UIVertex>();

		public int currentVertCount => _vertices.Count;
		public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = _vertices[i];
		public void SetUIVertex(UIVertex vertex, int i) => _vertices[i] = vertex;
		public void Clear() => _vertices.Clear();
	}

	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public virtual bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform => transform as RectTransform ?? GetComponent<RectTransform>();

		// Nothing is drawn, so a dirty mark needs no rebuild.
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }
		protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		float _fillAmount = 1f;

		public Sprite sprite { get; set; }
		public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
	}

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
	}

	public class Selectable : UIBehaviour
	{
		Image _image;

		public bool interactable { get; set; } = true;
		public Image image { get => _image ?? GetComponent<Image>(); set => _image = value; }

		public virtual bool IsInteractable() => interactable;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		/// <summary>
		/// eventData is ignored, so any pointer button clicks here, while Unity's Button reacts
		/// only to the left button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable())
				onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }

		bool _isOn;
		ToggleGroup _group;

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		public ToggleGroup group
		{
			get => _group;
			set
			{
				_group?.Unregister(this);
				_group = value;
				_group?.Register(this);
				if (_isOn)
					_group?.NotifyToggleOn(this);
			}
		}

		public bool isOn
		{
			get => _isOn;
			set
			{
				if (_isOn == value)
					return;
				if (!value && _group != null && _group.IsOnlyOn(this))
					return;
				_isOn = value;
				if (value)
					_group?.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}

		internal void SetOffQuietly(bool notify)
		{
			if (!_isOn)
				return;
			_isOn = false;
			if (notify)
				onValueChanged.Invoke(false);
		}

		/// <summary>
		/// As with Button here, any pointer button toggles, while Unity's Toggle reacts only to the
		/// left one.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable())
				isOn = !isOn;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			_group?.Register(this);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			_group?.Unregister(this);
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		// Toggles register while enabled.
		[NonSerialized] readonly List<Toggle> _toggles = new List<Toggle>();

		internal void Register(Toggle t) { if (!_toggles.Contains(t)) _toggles.Add(t); }
		internal void Unregister(Toggle t) => _toggles.Remove(t);
		internal bool IsOnlyOn(Toggle t) => _toggles.TrueForAll(o => o == t || !o.isOn);

		internal void NotifyToggleOn(Toggle on)
		{
			foreach (var t in _toggles.ToArray())
				if (t != on)
					t.SetOffQuietly(true);
		}

		public void SetAllTogglesOff()
		{
			foreach (var t in _toggles.ToArray())
				t.SetOffQuietly(true);
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		float _value;

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		public virtual float value
		{
			get => _value;
			set
			{
				// Always clamped to 0..1 here, while Unity clamps to the slider's minValue and
				// maxValue, which default to 0 and 1.
				float v = Mathf.Clamp01(value);
				if (v == _value)
					return;
				_value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }

		string _text = "";

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

		public string text
		{
			get => _text;
			set
			{
				string v = value ?? "";
				if (v == _text)
					return;
				_text = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public float verticalNormalizedPosition { get; set; } = 1f;
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }

			public string text { get; set; }
		}

		int _value;

		public List<OptionData> options { get; set; } = new List<OptionData>();

		public int value
		{
			get => _value;
			// Clamped as in Unity, but no event is raised, while Unity's Dropdown raises
			// onValueChanged when the value changes.
			set => _value = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
		}

		public void AddOptions(List<OptionData> options) => this.options.AddRange(options);
	}
}
