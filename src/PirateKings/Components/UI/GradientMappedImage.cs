/*
 * UI image that writes gradient-mapping values into every vertex for a shader to read. The
 * lightest colour goes in the vertex colour, the darkest in the tangent and brightness in uv1.x.
 * Values come either from direct calls or from a shared settings asset. While enabled, the image
 * listens to that asset's SettingsChanged event and copies its values. Every update marks the
 * vertices dirty, so the mesh is rebuilt with the new data.
 */
using System;
using PirateKings.Assets.Scripts.Components.UI;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Components.UI
{
	[AddComponentMenu("Game Studio/UI/Gradient Mapped Image")]
	[ExecuteInEditMode]
	public class GradientMappedImage : Image
	{
		public GradientMappedImageSettings Settings;
		public Color LightestColor;
		public Color DarkestColor;
		public float Brightness = 0.2f;

		protected override void Start()
		{
			base.Start();

			if (Settings != null)
			{
				SetSettings();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			SubscribeToSettingsChange();
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			UnsubscribeFromSettingsChange();
		}

		void SubscribeToSettingsChange()
		{
			if (Settings != null)
			{
				Settings.SettingsChanged += SetSettings;
			}
		}

		void UnsubscribeFromSettingsChange()
		{
			if (Settings != null)
			{
				Settings.SettingsChanged -= SetSettings;
			}
		}

		/// <summary>
		/// The base class first builds the normal image mesh. Each vertex is then read, overwritten
		/// and written back by index.
		/// </summary>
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

				toFill.SetUIVertex(vertex, i);
			}
		}

		public void UpdateBrightness(float brightness)
		{
			Brightness = brightness;
			SetVerticesDirty();
		}

		public void UpdateVertexColorGradient(Color lightest, Color darkest)
		{
			LightestColor = lightest;
			DarkestColor = darkest;
			SetVerticesDirty();
		}

		/// <summary>
		/// Passing the current asset returns early, so its handler is never subscribed twice. The
		/// old asset is unsubscribed before the field changes, otherwise the old subscription could
		/// no longer be removed.
		/// </summary>
		public void SetSettings(GradientMappedImageSettings newSettings)
		{
			if (Settings == newSettings)
			{
				return;
			}

			UnsubscribeFromSettingsChange();
			Settings = newSettings;
			SubscribeToSettingsChange();
			if (Settings != null)
			{
				SetSettings();
			}
		}

		/// <summary>
		/// Expects Settings to be non-null. Every caller checks first, and the handler is only
		/// subscribed when an asset exists.
		/// </summary>
		void SetSettings()
		{
			UpdateVertexColorGradient(Settings.LightestColor, Settings.DarkestColor);
			UpdateBrightness(Settings.Brightness);
		}

		public void SetVertexColorMaterial(Material vertexColorMaterial)
		{
			material = vertexColorMaterial;
			SetMaterialDirty();
		}

		public bool HasSettings(GradientMappedImageSettings settings)
		{
			// A null asset counts as a match. Brightness matches within 0.001, so 0.2 and 0.2005
			// are equal; the colours must match exactly.
			if (settings == null)
			{
				return true;
			}

			return Math.Abs(Brightness - settings.Brightness) < 0.001f
				&& LightestColor == settings.LightestColor
				&& DarkestColor == settings.DarkestColor;
		}
	}
}
