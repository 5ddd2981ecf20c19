using System.Collections.Generic;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    /// <summary>
    /// A panel hosted by the top wood bar: the icon and the two buttons the bar shows for it.
    /// </summary>
    public interface ITopWoodBarContent
    {
        Sprite TopWoodBarIcon { get; }

        List<TopWoodBarButtonData> Buttons { get; }
    }
}
