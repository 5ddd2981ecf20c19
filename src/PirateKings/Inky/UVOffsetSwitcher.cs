using UnityEngine;

namespace PirateKings.Inky
{
    /// <summary>
    /// Controls the uv offset of a group of textures on a set of materials, based on the joystick relative location and an offset out of a set of static offsets.
    /// This allows changes to the UV set movement while remaining in a static set.
    /// </summary>
    public class UVOffsetSwitcher : MonoBehaviour
    {
        [SerializeField] private Transform _joystick;
        [SerializeField] private Vector2[] _availableOffsets;
        [SerializeField] private Renderer[] _controlledRenderers;
        [SerializeField] private string[] _targetTextures = { "_MainTex" };
        [SerializeField] public float _currentIndex = 0;
        [SerializeField] private bool _invertY;
        [SerializeField] private bool _invertX;

        private Material[] _materialInstances;

        private Material[] MaterialInstances
        {
            get
            {
                if (_controlledRenderers == null || _controlledRenderers.Length == 0)
                {
                    return new Material[0];
                }

                if (_materialInstances == null || _materialInstances.Length != _controlledRenderers.Length)
                {
                    var count = _controlledRenderers.Length;
                    _materialInstances = new Material[count];
                    for (int i = 0; i < count; i++)
                    {
                        var rendererToCache = _controlledRenderers[i];
                        _materialInstances[i] = rendererToCache.material;
                    }
                }

                return _materialInstances;
            }
        }

        protected void Update()
        {
            // The index picks a base offset in the same way as ObjectVisibilitySwitcher: 3.2 with
            // 3 offsets gives 0.2, then 0.
            var clampedIndex = (int)Mathf.Floor(_currentIndex % _availableOffsets.Length);

            var offsetByJoystick = (Vector2)_joystick.localPosition;
            if (_invertY)
            {
                offsetByJoystick.y *= -1;
            }
            
            if (_invertX)
            {
                offsetByJoystick.x *= -1;
            }

            // The joystick position is added on top of the chosen base offset, so the joystick
            // moves the UVs around that base.
            var offsetToSet = _availableOffsets[clampedIndex] + offsetByJoystick;

            foreach (var materialInstance in MaterialInstances)
            {
                foreach (var textureToChange in _targetTextures)
                {
                    materialInstance.SetTextureOffset(textureToChange, offsetToSet );
                }
            }
        }
    }
}
