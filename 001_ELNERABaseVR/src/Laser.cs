using ELNERA.BaseUnity;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// Beam drawn by two joints on a skinned mesh with a sprite cursor at its tip, faded in and out
    /// by alpha.
    /// </summary>
    public class Laser : MonoBehaviour
    {
        /// <summary>
        /// Cursor aka the end of the laser
        /// </summary>
        public SpriteRenderer Cursor;
        
        /// <summary>
        /// Mesh that will compose the laser
        /// </summary>
        public SkinnedMeshRenderer Mesh;
        
        /// <summary>
        /// Joint that will be attached to the body of the laser (which origins in the controller)
        /// </summary>
        public Transform            BaseJoint;
        
        /// <summary>
        /// Joint that will be attached to the tip of the laser
        /// </summary>
        public Transform            TipJoint;
        
        /// <summary>
        /// Width of the body of the laser
        /// </summary>
        public float                Width = .01f;
        
        /// <summary>
        /// How much thinner is the end of the laser related to the body of the laser
        /// </summary>
        public float                StartEndRatio = 1f;

        /// <summary>
        /// Length of the laser
        /// </summary>
        public float Length = 1f;
        
        /// <summary>
        /// Transition time when hiding/showing the laser
        /// </summary>
        public float FadeTime = .5f;

        /// <summary>
        /// Color of the laser
        /// </summary>
        public Color  LaserColor = Color.red;
        
        /// <summary>
        /// Color property to set
        /// </summary>
        public string ColorProperty = "_TintColor";

        private Material _material;

        /// <summary>
        /// Is the laser currently visible
        /// </summary>
        public bool IsVisible { get; private set; }
        

        /// <summary>
        /// World position of the end of the laser (aka the cursor position)
        /// </summary>
        public Vector3 Position => TipJoint.position;

        /// <summary>
        /// World position the normal of the end of the laser
        /// </summary>
        public Vector3 Normal => Cursor.transform.forward;

        private void Awake()
        {
            // Places the tip before the material is read so the beam starts at full length.
            SetLocalDestination();
            SetWidth(Width);

            // Reading material gives this renderer its own instance, so tinting does not affect
            // other lasers sharing it.
            _material = Mesh.material;
            Mesh.shadowCastingMode = ShadowCastingMode.Off;
            Mesh.receiveShadows    = false;
            
            // Starts fully transparent and disabled so the first Show fades in from zero.
            SetAlpha(0f);
            Mesh.enabled   = false;
            Cursor.enabled = false;
        }

        /// <summary>
        /// Set the length of the laser body
        /// </summary>
        public void SetLength(float length)
        {
            Length = length;
            SetLocalDestination();
        }
        
        /// <summary>
        /// Set the width of the laser body
        /// </summary>
        public void SetWidth(float width)
        {
            // The tip is scaled relative to the base, so a StartEndRatio of 0.5 makes the end half
            // as thick as the body.
            BaseJoint.localScale = new Vector3(width, width, width);
            TipJoint.localScale  = new Vector3(StartEndRatio, StartEndRatio, StartEndRatio);
        }

        /// <summary>
        /// Set the tip of the laser to point to a certain location and normal in world space
        /// </summary>
        public void SetWorldDestination(Vector3 position, Vector3 normal)
        {
            TipJoint.position              = position;
            // The cursor faces along the given normal, so callers pass the inverse of the surface
            // normal.
            Cursor.transform.rotation = Quaternion.FromToRotation(Vector3.forward, normal);
        }

        /// <summary>
        /// Set the tip of the laser to the farthest part the laser can reach (with its current length)
        /// </summary>
        public void SetLocalDestination()
        {
            // The beam extends along the base joint's up axis; with Length 10 the tip is 10 units
            // along that axis.
            TipJoint.position      = BaseJoint.position + BaseJoint.up * Length;
            TipJoint.localRotation = Quaternion.identity;
            Cursor.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Gradually make the laser visible 
        /// </summary>
        public void Show()
        {
            if (IsVisible)
                return;

            // Renderers turn on before the fade so the alpha ramp is visible.
            Mesh.enabled = Cursor.enabled = true;
            IsVisible = true;
            FadeTo(1f);
        }
        
        /// <summary>
        /// Gradually make the laser invisible
        /// </summary>
        public void Hide()
        {
            if (!IsVisible)
                return;

            // Renderers turn off at once, so the fade to zero is not seen; only the alpha state is
            // reset for the next Show.
            Mesh.enabled = Cursor.enabled = false;
            IsVisible = false;
            FadeTo(0f);
        }
        
        [ContextMenu("Preview")]
        private void Preview()
        {
            SetWidth(Width);
            SetLength(Length);
        }
        
        private void FadeTo(float alpha)
        {
            // Stops earlier tweens with this as target so a quick toggle does not leave two fades
            // fighting; each fade is given this as its target.
            this.DOKill();
            DOTween.To(GetAlpha, SetAlpha, alpha, FadeTime).SetTarget(this);
        }
        
        private void UpdateColor()
        {
            // Alpha is written into the shared color field, so LaserColor's alpha always mirrors
            // the fade value.
            LaserColor.a = _alpha;
            _material.SetColor(ColorProperty, LaserColor);
            Cursor.color = LaserColor;
        }
        
        private void SetAlpha(float alpha)
        {
            _alpha = alpha;
            UpdateColor();
        }

        private float _alpha;
        private float GetAlpha() => _alpha;
    }
}
