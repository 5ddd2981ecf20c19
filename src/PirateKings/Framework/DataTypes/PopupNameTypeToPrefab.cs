using System;
using UnityEngine;

namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// One entry of the popup prefab list: the popup's name, its prefab and the layer it is put under.
    /// </summary>
    [Serializable]
    public class PopupNameTypeToPrefab
    {
        public PopupNamesType PopupName;
        public GameObject PrefabObject;
        public Transform PopupLayer;
    }
}
