/*
 * Shared asset holding gradient colours and brightness that images subscribe to. Editing it in the
 * inspector triggers OnValidate, which raises SettingsChanged so every subscriber reapplies the
 * values.
 */
using System;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Components.UI
{
	public class GradientMappedImageSettings : ScriptableObject
	{
		public Color LightestColor;
		public Color DarkestColor;
		[Range(0, 1)]
		public float Brightness = 0.2f;

		public event Action SettingsChanged;

		public void NotifySettingsChanged()
		{
			SettingsChanged.SafeInvoke();
		}

		protected bool Equals(GradientMappedImageSettings other)
		{
			return base.Equals(other)
				&& LightestColor.Equals(other.LightestColor)
				&& DarkestColor.Equals(other.DarkestColor)
				&& Brightness.Equals(other.Brightness);
		}

		/// <summary>
		/// Folds the same fields that Equals compares into the base hash, multiplying by 397 and
		/// XORing at each step.
		/// </summary>
		public override int GetHashCode()
		{
			int hashCode = base.GetHashCode();

			hashCode = hashCode * 397 ^ LightestColor.GetHashCode();
			hashCode = hashCode * 397 ^ DarkestColor.GetHashCode();
			hashCode = hashCode * 397 ^ Brightness.GetHashCode();
			return hashCode;
		}

		public void OnValidate()
		{
			NotifySettingsChanged();
		}
	}
}
