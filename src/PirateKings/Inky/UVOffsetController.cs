/*
 * Each frame reads the joystick transform's local x and y and scales them by the sensitivity. It
 * optionally flips each axis, then writes the result as the texture offset of every named texture
 * on every controlled renderer's material.
 */
using UnityEngine;

namespace PirateKings.Inky
{
    /// <summary>
    /// Controls the uv offset of a group of textures on a set of materials, based on the joystick relative location.
    /// allowing movement using joystick control.
    /// </summary>
    public class UVOffsetController : MonoBehaviour
    {
        [SerializeField] private Renderer[] _controlledRenderers;
        [SerializeField] private string[] _targetTextures = { "_MainTex" };
        [SerializeField] private bool _invertY;
        [SerializeField] private bool _invertX;
        [SerializeField] private Transform _joystickTransform;
        [SerializeField] private float _joystickSensitivity = 1;

        /// <summary>
        /// Filled lazily by MaterialInstances. Renderer.material returns a per-renderer instance,
        /// so the offsets set here do not change the shared material asset.
        /// </summary>
        private Material[] _materialInstances;

        private Material[] MaterialInstances
        {
            get
            {
                if (_controlledRenderers == null || _controlledRenderers.Length == 0)
                {
                    return new Material[0];
                }

                // The cache is rebuilt only when the renderer array's length differs from the
                // cached length.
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
            if (_controlledRenderers == null || _controlledRenderers.Length == 0)
            {
                return;
            }

            // The Vector2 cast drops z. For local position (0.2, 0.5, 3) and sensitivity 2 the
            // offset is (0.4, 1.0); with _invertY set it becomes (0.4, -1.0).
            var offsetByJoystick = (Vector2)_joystickTransform.localPosition * _joystickSensitivity;
            if (_invertY)
            {
                offsetByJoystick.y *= -1;
            }

            if (_invertX)
            {
                offsetByJoystick.x *= -1;
            }


            foreach (var materialInstance in MaterialInstances)
            {
                foreach (var textureToChange in _targetTextures)
                {
                    materialInstance.SetTextureOffset(textureToChange, offsetByJoystick);
                }
            }
        }
    }
}
