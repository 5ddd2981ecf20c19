using System;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    /// <summary>
    /// The ribbon sprite shown for one ribbon state.
    /// </summary>
    [Serializable]
    public class TopWoodBarRibbonIconSetting
    {
        public TopWoodBarRibbonState RibbonState;
        public Sprite Icon;
    }
}
