/*
 * Serializable pairing of a powerup type with the model object shown for it.
 */
using System;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Game.Powerups
{
    [Serializable]
    public class PowerupTypeToModel 
    {
        [SerializeField] public PowerupType Type;
        [SerializeField] public GameObject Model;
    }
}
