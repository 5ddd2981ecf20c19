using UnityEngine;

namespace PirateKingsConfigurationEditor
{
    /// <summary>
    /// The touch settings the legacy input manager reads: which layers a press may hit and what
    /// counts as a swipe.
    /// </summary>
    public class PirateKingsClientInputManagerConfiguration : MonoBehaviour
    {
        public int TouchLayers = -1;
        public float SwipeMaxTime = 0.5f;
        public float MinSwipeMagnitude = 50f;
        public float SwipeMinDotProduct = 0.7f;
    }
}
