/*
 * Keeps a model's scale, PBR flag and color space in step with its transform and child renderers.
 * Scale is stored as units plus a multiplier and written to the local scale when either changes,
 * on validation and after deserialization. Awake gathers the model parts and their renderers, then
 * pushes PBR and color space to them; later setters and AfterDeserialize repeat that push.
 */
using System.Linq;
using UnityEngine;
using ELNERA.XRSerializer;

namespace ELNERA.XRProjBase
{
    public class XRModel : XRObject, IPropertiesSerializationCallbacks
    {
        [SerializeField]
        private WorkingUnits _scaleUnits;
        [SerializeField]
        private float _scaleMultiplier = 1;
        [SerializeField]
        private bool _usePBR = false;
        [SerializeField]
        private ColorSpace _colorSpace = default;

        private XRModelPart[] _parts;
        /// <summary>
        /// Filled in Awake and null before it, which the PBR setter and AfterDeserialize check.
        /// </summary>
        private XRRenderer[] _renderers;

        public WorkingUnits ScaleUnits
        {
            get => _scaleUnits;
            // Changing units keeps the current multiplier and reapplies the scale at once.
            set => SetScale(value, _scaleMultiplier);
        }

        public float ScaleMultiplier
        {
            get => _scaleMultiplier;
            set => SetScale(_scaleUnits, value);
        }

        public Vector3 Position { get => transform.localPosition; set => transform.localPosition = value; }
        public Quaternion Rotation { get => transform.localRotation; set => transform.localRotation = value; }

        public bool UsePBR 
        { 
            get => _usePBR;
            set
            {
                _usePBR = value;
                // Before Awake the renderers are not known yet; Awake pushes the value to them.
                if (_renderers != null)
                {
                    UpdatePBR();
                }
            }
        }

        public ColorSpace ColorSpace
        {
            get => _colorSpace;
            set
            {
                _colorSpace = value;
                UpdateColorSpace();
            }
        }

        private void Awake()
        {
            // The true argument also collects parts on inactive children.
            _parts = GetComponentsInChildren<XRModelPart>(true);
            // Parts without an XRRenderer are dropped, so this can be shorter than _parts.
            _renderers = _parts.Select(p => p.GetComponent<XRRenderer>()).Where(r => r != null).ToArray();

            UpdatePBR();
            UpdateColorSpace();
        }

        private void SetScale(WorkingUnits scaleUnits, float multiplier)
        {
            _scaleUnits = scaleUnits;
            _scaleMultiplier = multiplier;

            var scale = WorkingUnitsUtils.GetScale(scaleUnits);
            // Scale is uniform: a units scale of 0.01 with multiplier 2 gives 0.02 on every axis.
            transform.localScale = Vector3.one * (scale * multiplier);
        }

        private void UpdateColorSpace()
        {
            foreach(var r in _renderers)
            {
                r.ColorSpace = _colorSpace;
            }
        }

        private void UpdatePBR()
        {
            foreach (var r in _renderers)
            {
                r.UsePBR = _usePBR;
            }
        }

        #region Serialization

        public void BeforeSerialize()
        {
        }

        public void AfterDeserialize()
        {
            ApplyScale();

            // Before Awake there are no renderers yet, so only the scale is applied.
            if (_renderers != null)
            {
                UpdatePBR();
                UpdateColorSpace();
            }
        }

        #endregion

        /// <summary>
        /// Applies scale in OnValidate()
        /// </summary>
        private void OnValidate()
        {
            // Makes inspector edits to units or multiplier show on the transform straight away.
            ApplyScale();
        }

        /// <summary>
        /// Applies scale according to '_scaleMultiplier' and '_scaleUnits' property.
        /// </summary>
        public void ApplyScale()
        {
            SetScale(_scaleUnits, _scaleMultiplier);
        }
    }
}
