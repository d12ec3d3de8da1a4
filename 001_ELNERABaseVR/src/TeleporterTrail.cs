/*
 * Wraps the required LineRender component for the teleport arc. SetPoints rebuilds the line from a
 * prefix of a point buffer, and SetColor and SetValidHit tint the material. While animation is on,
 * Update scrolls the material's texture offset so the line appears to flow. Show and Hide switch
 * the renderer and record the state in IsVisible.
 */
using DG.Tweening;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    [RequireComponent(typeof(LineRender))]
    public class TeleporterTrail : MonoBehaviour
    {
        public float Width = 0.03f;
        [ColorUsage(true, true)]
        public Color TrailColor = Color.green;
        [ColorUsage(true, true)]
        public Color ErrorColor = Color.red;
        
        [Header("Animation")]
        public float AnimationTime = 0.15f;
        public string OffsetProperty = "_MainTex";
        public string ColorProperty = "_TintColor";

        private LineRender _trail;
        private Tweener _fadeTweener;
        
        private Material Material => _trail.Material;
        
        public bool IsVisible { get; private set; }

        private bool _animate;
        private float _offset;

        private void Awake()
        {
            _trail = GetComponent<LineRender>();
            _trail.Width = Width;
        }

        private void Update()
        {
            if (_animate)
            {
                // The offset falls by 1/AnimationTime per second, about 6.7 with the default 0.15.
                _offset -= Time.deltaTime / AnimationTime;
                Material.SetTextureOffset(OffsetProperty, new Vector2(0, _offset));
            }
        }

        public void SetPoints(Vector3[] points, int last)
        {
            _trail.Clear();

            // Pitch is dropped from the trail's rotation, so each point's up vector follows only
            // yaw and roll.
            var up = transform.rotation.eulerAngles;
            up.x = 0;

            // Only points[0] to points[last − 1] are drawn; the buffer may be longer.
            for (int i = 0; i < last; i++)
            {
                _trail.AddPoint(points[i], Quaternion.Euler(up) * Vector3.up);
            }
        }

        public void Show()
        {
            IsVisible = true;
            _trail.enabled = true;
        }

        public void Hide()
        {
            IsVisible = false;
            _trail.enabled = false;
        }

        public void SetAnimate(bool animate)
        {
            _animate = animate;
        }

        public void SetValidHit(bool valid)
        {
            SetColor(valid ? TrailColor : ErrorColor);
        }

        public void SetColor(Color color)
        {
            Material.SetColor(ColorProperty, color);
        }
    }
}
