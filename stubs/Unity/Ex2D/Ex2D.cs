// Stand-in for ex2D (exSpriteFont, exBitmapFont): sprite text that holds its values (display only).
using UnityEngine;

public class exBitmapFont : ScriptableObject
{
	public float lineHeight = 32f;
	public float charWidth = 16f;
}

public class exPlane : MonoBehaviour
{
	public virtual Rect boundingRect => new Rect(0f, 0f, 0f, 0f);

	public void Commit() { }
}

public class exSpriteBase : exPlane
{
	public Vector2 scale { get; set; } = Vector2.one;
}

public class exSpriteFont : exSpriteBase
{
	public string text { get; set; } = string.Empty;
	public exBitmapFont fontInfo { get; set; }
	public Color topColor { get; set; } = Color.white;
	public Color botColor { get; set; } = Color.white;
	public bool useOutline { get; set; }
	public float outlineWidth { get; set; } = 1f;
	public Color outlineColor { get; set; } = Color.black;
	public Color shadowColor { get; set; } = Color.black;

	/// <summary>One line of fixed-width characters from fontInfo (or 16x32 units), scaled and centred.</summary>
	public override Rect boundingRect
	{
		get
		{
			float w = (text ?? string.Empty).Length * (fontInfo != null ? fontInfo.charWidth : 16f) * scale.x;
			float h = (fontInfo != null ? fontInfo.lineHeight : 32f) * scale.y;
			return new Rect(-w / 2f, -h / 2f, w, h);
		}
	}
}
