/*
 * Gradient mapped image that also sends a serialized on/off flag to the shader as uv1.y, 1 or 0,
 * on every vertex. After calling the parent, it repeats the parent's per-vertex writes.
 * SetEffectApplied marks the vertices dirty so the new flag reaches the mesh.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Components.UI
{
	[AddComponentMenu("Game Studio/UI/Triggerable Gradient Mapped Image")]
	public class TriggerableGradientMappedImage : GradientMappedImage
	{
		[SerializeField]
		private bool _isEffectApplied;

		protected override void OnPopulateMesh(VertexHelper toFill)
		{
			base.OnPopulateMesh(toFill);

			var vertices = new UIVertex[toFill.currentVertCount];
			UIVertex vertex;

			for (var i = 0; i < toFill.currentVertCount; i++)
			{
				toFill.PopulateUIVertex(ref vertices[i], i);

				vertex = vertices[i];
				vertex.color = LightestColor;
				vertex.tangent = DarkestColor;
				vertex.uv1.x = Brightness;
				vertex.uv1.y = IsEffectApplied ? 1 : 0;

				toFill.SetUIVertex(vertex, i);
			}
		}

		public void SetEffectApplied(bool isEffectApplied)
		{
			_isEffectApplied = isEffectApplied;
			SetVerticesDirty();
		}

		public bool IsEffectApplied
		{
			get
			{
				return _isEffectApplied;
			}
		}
	}
}
