using System.Collections.Generic;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups
{
    /// <summary>
    /// The power-up icons by type, read once from the inspector pairs; the first pair of a type wins.
    /// </summary>
    public class PowerupIconsData
    {
        private readonly Dictionary<PowerupType, Sprite> _icons = new Dictionary<PowerupType, Sprite>();

        public PowerupIconsData(PowerUpTypeToSprite[] config)
        {
            if (config == null) { return; }

            foreach (var pair in config)
            {
                if (pair != null && !_icons.ContainsKey(pair.Type))
                {
                    _icons.Add(pair.Type, pair.Sprite);
                }
            }
        }

        /// <summary>Null when no icon was configured for the type.</summary>
        public Sprite this[PowerupType type]
        {
            get
            {
                Sprite sprite;
                _icons.TryGetValue(type, out sprite);
                return sprite;
            }
        }
    }
}
