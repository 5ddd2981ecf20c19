using System;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups
{
    /// <summary>
    /// Inspector pair: the icon shown for a power-up type.
    /// </summary>
    [Serializable]
    public class PowerUpTypeToSprite
    {
        public PowerupType Type;
        public Sprite Sprite;
    }
}
