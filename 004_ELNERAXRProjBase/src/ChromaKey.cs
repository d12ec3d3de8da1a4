using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.XRProjBase {
    /// <summary>
    /// Handles the chroma key effect, setting variable sin the shaders
    /// </summary>
    public class ChromaKey : MonoBehaviour
    {
        //Ids for the shader properties
        private static readonly int EnabledPID = Shader.PropertyToID("_UseChroma");
        private static readonly int BrightnessPID = Shader.PropertyToID("_ChromaKeyBrightnessRange");
        private static readonly int SaturationPID = Shader.PropertyToID("_ChromaKeySaturationRange");
        private static readonly int HuePID = Shader.PropertyToID("_ChromaKeyHueRange");
        private static readonly int ColorPID = Shader.PropertyToID("_ChromaKeyColor");

        private Material _mat = null;

        /// <summary>
        /// Must be set before any setter below runs, since each writes straight to this material.
        /// </summary>
        public Material Mat
        {
            get => _mat;
            set => _mat = value;
        }

        //The color being keyed out
        [SerializeField]
        private Color _color = Color.green;

        //The hue which is being keyed out
        [SerializeField]
        private float _hue = 0.1f;

        //The saturation being keyed out
        [SerializeField]
        private float _saturation = 0.5f;

        //The brightness being keyed out
        [SerializeField]
        private float _brightness = 0.5f;

        [SerializeField]
        private bool _enabled = false;

        public Color Color {
            get => _color;
            set {
                _color = value;
                _mat.SetColor(ColorPID, value);
            }
        }

        public bool Enabled {
            get => _enabled;
            set {
                _enabled = value;
                // The shader reads the flag as a float: 1 on, 0 off.
                _mat.SetFloat(EnabledPID, value ? 1 : 0);
            }
        }

        // The variation in hue that is removed
        public float Hue
        {
            get => _hue;
            set
            {
                _hue = value;
                _mat.SetFloat(HuePID, value);
            }
        }

        // The variation in saturation that is removed
        public float Saturation
        {
            get => _saturation;
            set
            {
                _saturation = value;
                _mat.SetFloat(SaturationPID, value);
            }
        }

        // The variation in brightness that is removed
        public float Brightness
        {
            get => _brightness;
            set
            {
                _brightness = value;
                _mat.SetFloat(BrightnessPID, value);
            }
        }
    }
}
