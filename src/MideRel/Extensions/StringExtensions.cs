using System.Globalization;
using UnityEngine;

namespace MideRel.Extensions
{
    /// <summary>
    /// String helpers: null-or-empty test and hex colour parsing.
    /// </summary>
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Parses "RRGGBB" or "RRGGBBAA", with or without a leading '#'. Anything else gives null.
        /// </summary>
        public static Color? ToRgbColor(this string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return null;
            }
            hex = hex.Trim().TrimStart('#');
            if (hex.Length != 6 && hex.Length != 8)
            {
                return null;
            }
            uint value;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                return null;
            }
            if (hex.Length == 6)
            {
                value = (value << 8) | 0xFF;
            }
            return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
        }
    }
}
