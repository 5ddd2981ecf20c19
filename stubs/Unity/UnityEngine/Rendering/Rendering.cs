// Stand-in for the Unity engine (UnityEngine): cameras (identity mappings), renderers, materials, textures, sprites and meshes (values held only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> _all = new List<Camera>();
		float? _aspect;

		public Camera() { lock (_all) _all.Add(this); }

		// The first active camera tagged MainCamera, else the first active camera, else one made on demand.
		public static Camera main
		{
			get
			{
				// Unlike Unity, whose Camera.main gives null when no enabled camera is tagged
				// MainCamera, this getter never returns null: it falls back to any active camera,
				// or adds a new camera object.
				lock (_all)
				{
					_all.RemoveAll(c => c == null);
					var found = _all.Find(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")) ?? _all.Find(c => c.isActiveAndEnabled);
					if (found != null)
						return found;
				}
				var made = new GameObject("Main Camera").AddComponent<Camera>();
				made.tag = "MainCamera";
				return made;
			}
		}

		public float fieldOfView { get; set; } = 60f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public int pixelWidth => (int)(Screen.width * rect.width);
		public int pixelHeight => (int)(Screen.height * rect.height);
		public float aspect { get => _aspect ?? (pixelHeight == 0 ? 1f : pixelWidth / (float)pixelHeight); set => _aspect = value; }

		public void ResetAspect() => _aspect = null;

		// Screen and world coordinates are the same here; the viewport is the screen scaled to 0..1.
		public Vector3 WorldToScreenPoint(Vector3 position) => position;
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
		public Vector3 ViewportToWorldPoint(Vector3 position) => new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
		public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, position.y, 0f), Vector3.forward);
	}

	public class Renderer : Component
	{
		Material _material;
		Material _sharedMaterial;

		public bool enabled { get; set; } = true;
		public Bounds bounds { get; set; }

		// Like Unity, material hands out this renderer's own copy of the shared material.
		public Material material
		{
			get => _material ??= _sharedMaterial != null ? new Material(_sharedMaterial) : new Material((Shader)null);
			set => _material = value;
		}

		public Material sharedMaterial
		{
			get => _material ?? _sharedMaterial;
			set { _sharedMaterial = value; _material = null; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always a new shader, even for a name no shader has, while Unity's Shader.Find returns
		/// null then.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _props = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? "Material"; }

		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			foreach (var p in source._props)
				_props[p.Key] = p.Value;
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get; set; }

		T Get<T>(string key, T fallback) => _props.TryGetValue(key, out var v) && v is T t ? t : fallback;

		public void SetColor(string name, Color value) => _props[name] = value;
		public Color GetColor(string name) => Get(name, Color.white);
		public void SetFloat(string name, float value) => _props[name] = value;
		public float GetFloat(string name) => Get(name, 0f);
		public void SetVector(string name, Vector4 value) => _props[name] = value;
		public Vector4 GetVector(string name) => Get(name, new Vector4(0f, 0f, 0f, 0f));
		public void SetTextureOffset(string name, Vector2 value) => _props[name + "_ST.offset"] = value;
		public Vector2 GetTextureOffset(string name) => Get(name + "_ST.offset", Vector2.zero);
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// No pixels are kept: a PNG's size is read from its header, and EncodeToPNG writes a
		// signature and header that LoadImage reads back.
		public bool LoadImage(byte[] data)
		{
			// Only PNG data is accepted here, while Unity's LoadImage also loads JPG.
			if (data == null || data.Length < 24 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
				return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}

		public byte[] EncodeToPNG()
		{
			var png = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 0, 0, 0, 0, 0, 8, 6, 0, 0, 0 };
			for (int i = 0; i < 4; i++)
			{
				png[16 + i] = (byte)(width >> (24 - 8 * i));
				png[20 + i] = (byte)(height >> (24 - 8 * i));
			}
			return png;
		}
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		// The pivot is held in pixels; Sprite.Create takes it normalized (0..1). A hundred pixels make a unit.
		public Bounds bounds => new Bounds(
			new Vector3((rect.width * 0.5f - pivot.x) / 100f, (rect.height * 0.5f - pivot.y) / 100f, 0f),
			new Vector3(rect.width / 100f, rect.height / 100f, 0.2f));

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
			=> new Sprite { rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture?.name ?? "Sprite" };
	}

	public class Mesh : Object
	{
		public Vector2[] uv { get; set; } = new Vector2[0];
	}

	public class MeshFilter : Component
	{
		Mesh _mesh;

		public Mesh mesh { get => _mesh ??= new Mesh(); set => _mesh = value; }
	}
}
