/*
 * Reads and writes two shader properties on the button renderer's material: an illumination
 * amount, exposed as bloom, and an HSVA adjust vector, built from hsvColor. The material is
 * fetched lazily and cached on first use.
 */
using UnityEngine;

namespace PirateKings.Game.Wheel.AutoSpin
{
    public class PirateButtonHSV : MonoBehaviour
    {
        [SerializeField]
        private Renderer _buttonHueRenderer;

        private Material _buttonHueMaterial;

        private Material ButtonHueMaterial
        {
            get
            {
                if (_buttonHueMaterial == null)
                {
                    // In Unity, Renderer.material gives this renderer its own material instance,
                    // so changes here do not touch the shared material.
                    _buttonHueMaterial = _buttonHueRenderer.material;
                }

                return _buttonHueMaterial;
            }
        }

        public void SetShaderSetting(PirateButtonShaderSetting value)
        {
            ButtonHueMaterial.SetFloat("_IllumAmount", value.bloom);
            // The whole vector from ToVector4 is written, and the shader reads it as _HSVAAdjust.
            ButtonHueMaterial.SetVector("_HSVAAdjust", value.hsvColor.ToVector4());
        }

        public PirateButtonShaderSetting GetShaderSetting()
        {
            float bloom = ButtonHueMaterial.GetFloat("_IllumAmount");
            Vector4 hsvaAdjust = ButtonHueMaterial.GetVector("_HSVAAdjust");

            return new PirateButtonShaderSetting
            {
                bloom = bloom,
                hsvColor = new HSVColor(hsvaAdjust.x, hsvaAdjust.y, hsvaAdjust.z)
            };
        }
    }
}
