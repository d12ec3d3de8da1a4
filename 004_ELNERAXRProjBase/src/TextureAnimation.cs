/*
 * Scrolls a renderer's texture by moving the UV offset of one of its materials at a steady rate.
 * When enabled it copies the material's current offset. Each frame it adds Speed × deltaTime and
 * writes the result back through the XRRenderer, so Speed is in UV units per second.
 */
using ELNERA.XRSerializer;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [XRAddComponentMenu(typeof(XRRenderer))]
    public class TextureAnimation : XRComponent
    {
        [SerializeField] private int _materialIndex;

        /// <summary>
        /// Default Vector2.down lowers the V offset by 1 per second; after 0.5 s it has moved by
        /// -0.5.
        /// </summary>
        [SerializeField] private Vector2 _speed = Vector2.down;

        private XRRenderer _render;

        /// <summary>
        /// Running offset kept here and not read back from the material each frame.
        /// </summary>
        private Vector2 _offset;

        public Vector2 Speed
        {
            get => _speed;
            set => _speed = value;
        }

        public int MaterialIndex
        {
            get => _materialIndex;
            set => _materialIndex = value;
        }

        private bool TryGetMaterial(out XRMaterial mat)
        {
            return _render.TryGetMaterial(MaterialIndex, out mat);
        }

        private void Awake()
        {
            _render = GetComponent<XRRenderer>();
        }

        private void OnEnable()
        {
            // Starts from the material's own offset so scrolling goes on from its stored value;
            // with no material at the index, the last value stays.
            if (TryGetMaterial(out XRMaterial mat))
            {
                _offset = new Vector2(mat.UOffset, mat.VOffset);
            }
        }

        private void Update()
        {
            // Does no work while speed is about zero or MaterialIndex points at no material.
            if (Mathf.Approximately(_speed.sqrMagnitude, 0) ||
                !TryGetMaterial(out XRMaterial mat))
                return;

            _offset += _speed * Time.deltaTime;

            mat.UOffset = _offset.x;
            mat.VOffset = _offset.y;

            _render.UpdateUV(mat);
        }
    }
}
