// Stand-in for 2D Toolkit (tk2d): camera, sprites and sprite animator that hold their values (display only).
using UnityEngine;

public class tk2dCameraSettings
{
	public Rect rect = new Rect(0f, 0f, 1f, 1f);
}

public class tk2dCamera : MonoBehaviour
{
	static tk2dCamera _instance;

	public int nativeResolutionWidth { get; set; } = 960;
	public int nativeResolutionHeight { get; set; } = 640;
	public Vector2 forceResolution { get; set; }
	public tk2dCameraSettings CameraSettings { get; } = new tk2dCameraSettings();

	/// <summary>The first tk2dCamera made; if there is none, one is made on a new object with a Camera.</summary>
	public static tk2dCamera Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<tk2dCamera>();
			}
			if (_instance == null)
			{
				var go = new GameObject("tk2dCamera");
				go.AddComponent<Camera>();
				_instance = go.AddComponent<tk2dCamera>();
			}
			return _instance;
		}
	}

	/// <summary>The visible area in world units: the screen (or the forced resolution) centred on the origin.</summary>
	public Rect ScreenExtents
	{
		get
		{
			float w = forceResolution.x > 0f ? forceResolution.x : Screen.width;
			float h = forceResolution.y > 0f ? forceResolution.y : Screen.height;
			return new Rect(-w / 2f, -h / 2f, w, h);
		}
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}
}

public class tk2dSpriteCollectionData : MonoBehaviour { }

public class tk2dBaseSprite : MonoBehaviour
{
	/// <summary>Size of the current sprite at scale one; GetBounds scales it.</summary>
	public Vector3 SpriteSize = new Vector3(100f, 100f, 0f);

	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;
	public int SortingOrder { get; set; }

	public bool SetSprite(string spriteName)
	{
		return true;
	}

	public void SetSprite(tk2dSpriteCollectionData collection, int newSpriteId) { }

	public bool SetSprite(tk2dSpriteCollectionData collection, string spriteName)
	{
		return SetSprite(spriteName);
	}

	public void RefreshShader() { }

	public Bounds GetBounds()
	{
		var s = scale;
		return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(SpriteSize.x * s.x), Mathf.Abs(SpriteSize.y * s.y), Mathf.Abs(SpriteSize.z * s.z)));
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite { }

public class tk2dSpriteAnimationClip { }

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dBaseSprite Sprite
	{
		get
		{
			var sprite = GetComponent<tk2dBaseSprite>();
			return sprite != null ? sprite : gameObject.AddComponent<tk2dSprite>();
		}
	}

	public tk2dSpriteAnimationClip GetClipById(int id) => new tk2dSpriteAnimationClip();

	public void Play(tk2dSpriteAnimationClip clip) { }

	public void Stop() { }
}
