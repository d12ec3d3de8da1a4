/*
 * Sends a single value through Apply, whether it comes from a mode or from a DOTween tween, so the
 * stored _value, the materials and the renderers' enabled state stay in step. Awake starts at the
 * minimum state. SetDisplayMode ends any running tween before setting a new value or starting
 * another tween. SetMaterialColor reads _value, so a colour set later keeps the opacity last
 * applied.
 */
using DG.Tweening;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Fades one material property of the object's renderers between MinValue and MaxValue by
    /// display mode: On shows it, Off hides it, AppearOpacity fades it in, OscillateOpacity
    /// pulses it. With UseColorProperty the property is a colour and the value is its alpha.
    /// </summary>
    public class MaterialTweener : MonoBehaviour
    {
        public string MaterialProperty = "_Color";
        public bool UseColorProperty = true;
        public bool UseSharedMaterial;
        public bool DisableRenderWhenMinState = true;
        public float MinValue;
        public float MaxValue = 1f;
        public float FadeTime = 0.25f;

        private Renderer[] _renderers;
        private Tweener _tween;
        private float _value;

        public DisplayMode Mode { get; private set; }

        /// <summary>
        /// Found on first use and cached, inactive children included; renderers added under the
        /// object later are not picked up.
        /// </summary>
        private Renderer[] Renderers => _renderers ??= GetComponentsInChildren<Renderer>(true);

        private void Awake()
        {
            Apply(MinValue);
        }

        public void SetDisplayMode(DisplayMode mode)
        {
            Mode = mode;
            // Without this, an earlier tween, such as an endless oscillation, would keep
            // overwriting the value set for the new mode.
            _tween?.Kill();
            switch (mode)
            {
                case DisplayMode.On:
                    Apply(MaxValue);
                    break;
                case DisplayMode.AppearOpacity:
                    // Starts from the current _value rather than MinValue, so a fade begun at 0.5
                    // (MinValue 0, MaxValue 1) still takes the full FadeTime to reach 1.
                    _tween = DOTween.To(() => _value, Apply, MaxValue, FadeTime);
                    break;
                case DisplayMode.OscillateOpacity:
                    Apply(MinValue);
                    // With -1 loops and Yoyo the value runs from min to max and back forever, each
                    // way taking FadeTime.
                    _tween = DOTween.To(() => _value, Apply, MaxValue, FadeTime).SetLoops(-1, LoopType.Yoyo);
                    break;
                // Off and any other mode end at the minimum.
                default:
                    Apply(MinValue);
                    break;
            }
        }

        /// <summary>Sets the colour of the property, keeping the opacity that the mode gives it.</summary>
        public void SetMaterialColor(Color color)
        {
            foreach (var material in Materials())
            {
                // With UseColorProperty the caller's alpha is replaced by the current value.
                color.a = UseColorProperty ? _value : color.a;
                material.SetColor(MaterialProperty, color);
            }
        }

        private void Apply(float value)
        {
            _value = value;
            foreach (var material in Materials())
            {
                if (UseColorProperty)
                {
                    var color = material.GetColor(MaterialProperty);
                    color.a = value;
                    material.SetColor(MaterialProperty, color);
                }
                else
                {
                    material.SetFloat(MaterialProperty, value);
                }
            }
            if (DisableRenderWhenMinState)
            {
                // Renderers are shown only while the value is above MinValue, so an oscillation
                // hides them on each frame it touches the minimum.
                foreach (var renderer in Renderers) renderer.enabled = value > MinValue;
            }
        }

        private System.Collections.Generic.IEnumerable<Material> Materials()
        {
            foreach (var renderer in Renderers)
            {
                // Unity's materials gives this renderer its own material copies, while
                // sharedMaterials changes the assets every other user of them shares.
                var materials = UseSharedMaterial ? renderer.sharedMaterials : renderer.materials;
                foreach (var material in materials)
                    if (material != null) yield return material;
            }
        }
    }
}
