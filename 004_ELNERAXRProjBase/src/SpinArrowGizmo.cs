/*
 * Places a pooled UI arrow on an AxisTransform through a ParentConstraint and draws it around one
 * axis. SetTarget must run before Refresh, since the offset steps use constraint source 0 and the
 * target's matrix and parent. Refresh applies inversion, material, sprite, size and color, then
 * the position and rotation offsets for the given axis.
 */
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;

namespace ELNERA.XRProjBase
{
    public class SpinArrowGizmo : PoolableObject
    {
        [SerializeField] 
        private Sprite[] _arrowSprites;

        [SerializeField] 
        private Image _arrowImage;

        [SerializeField] 
        private RectTransform _imageContainer;

        private RectTransform _rectTransform;
        
        private AxisTransform _target;

        private ParentConstraint _constraint;

        [SerializeField]
        private Material _overlayMaterial;
        
        void Awake()
        {
            // The cast requires the object to sit on a RectTransform.
            _rectTransform = (RectTransform)transform;
            _constraint = gameObject.GetOrCreateComponent<ParentConstraint>();
        }

        public void Refresh(TransformAxis axis, bool invert, SpinArrowData data)
        {
            SetInvert(invert);
            SetOverlay(data.Overlay);
            SetMode(data.ArrowMode);
            SetSize(data.Size);
            SetColor(data.Color);
            SetPositionOffset(axis, data.PositionOffset, data.MoveWithTarget);
            SetRotationOffset(axis, data.RotationOffset);
        }

        void SetInvert(bool invert)
        {
            // Flipping the image container 180 degrees about X reverses the arrow's direction.
            _imageContainer.localRotation = Quaternion.Euler(invert ? 180 : 0, 0, 0);
        }

        void SetOverlay(bool overlay)
        {
            _arrowImage.material = overlay ? _overlayMaterial : null;
        }

        void SetMode(SpinArrowMode mode)
        {
            // The mode value indexes the sprite array, so the array needs an entry for every mode.
            _arrowImage.sprite = _arrowSprites[(int)mode];
        }

        void SetSize(float size)
        {
            Vector2 rectSize = _rectTransform.sizeDelta;
            // Scales so the rect's width spans size units, for example a width of 100 and size 0.5
            // give a scale of 0.005.
            Vector3 localScale = Vector3.one * size / rectSize.x;
            _rectTransform.localScale = localScale;
        }

        void SetColor(Color color)
        {
            _arrowImage.color = color;
        }

        void SetPositionOffset(TransformAxis axis, float offset, bool moveWithTarget)
        {
            // With moveWithTarget the constraint keeps applying the offset as the target moves;
            // otherwise translation is left free and the position is set once below.
            _constraint.translationAxis = moveWithTarget ? Axis.XYZ : Axis.None;

            Vector3 vector = Vector3.zero;
            // The axis value picks the vector component, so the offset lies along that one axis.
            vector[(int)axis] = offset;

            if (moveWithTarget)
            {
                _constraint.SetTranslationOffset(0, vector);
                return;
            }
            
            // The offset is divided by the target's x scale before going through its Matrix, then
            // turned into world space with the target's parent.
            vector = _target.Matrix.MultiplyPoint(vector / _target.transform.lossyScale.x);
            vector = _target.Parent.TransformPoint(vector);
            transform.position = vector;
        }

        void SetRotationOffset(TransformAxis axis, float offset)
        {
            Vector3 rotationOffset = Vector3.zero;
            
            // Turns the arrow to face the chosen axis; Z needs no turn, and the offset spins the
            // arrow about its own facing.
            if (axis == TransformAxis.X)
            {
                rotationOffset.y = 90;
            } else if (axis == TransformAxis.Y)
            {
                rotationOffset.x = -90;
            }

            rotationOffset.z = offset;
            _constraint.SetRotationOffset(0, rotationOffset);
        }

        public void SetTarget(AxisTransform target)
        {
            // Assigning the same target again leaves the constraint unchanged.
            if (_target == target)
            {
                return;
            }

            _target = target;
            ConstraintSource source = new ConstraintSource
            {
                weight = 1,
                sourceTransform = target
            };

            // The first call adds the source and later calls replace slot 0, so the constraint
            // keeps a single source.
            if (_constraint.sourceCount == 0)
            {
                _constraint.AddSource(source);
                return;
            }
            
            _constraint.SetSource(0, source);
        }
    }
}
