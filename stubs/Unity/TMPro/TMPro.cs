// Stand-in for TextMesh Pro (TMPro): text components that hold their values (display only).
using UnityEngine;

namespace TMPro
{
	public class TMP_Text : MonoBehaviour
	{
		public string text { get; set; } = string.Empty;
		public Color color { get; set; } = Color.white;
		public Color32 outlineColor { get; set; }
		public bool isRightToLeftText { get; set; }
		public float fontSizeMax { get; set; } = 72f;
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TextMeshPro : TMP_Text { }
}
