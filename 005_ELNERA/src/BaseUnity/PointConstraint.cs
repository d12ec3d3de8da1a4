/*
 * Makes this object follow a target transform on selected axes every frame. The offset to the
 * target is captured in Awake and again whenever ConstrainTo is assigned. Update uses that offset
 * to keep the same gap on constrained axes, while unconstrained axes keep the object's own
 * coordinate.
 */
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public class PointConstraint: MonoBehaviour
    {
        private Vector3 _relativeDistance;
        
        [SerializeField]
        private Transform _constrainTo;
        public Transform ConstrainTo
        {
            get => _constrainTo;
            set
            {
                _constrainTo = value;
                CalcRelativeDistance();
            }
        }
        
        public bool ConstrainX = true;
        public bool ConstrainY = true;
        public bool ConstrainZ = true;
        
        public bool MaintainRelativeDistance = true;
        
        private void Awake()
        {
            CalcRelativeDistance();
        }
        
        /// <summary>
        /// Offset is target minus self; with no target it keeps its last value.
        /// </summary>
        private void CalcRelativeDistance()
        {
            if (ConstrainTo != null)
            {
                this._relativeDistance = ConstrainTo.position - transform.position;
            }
        }

        private Vector3 CalcTargetPosition()
        {
            float x = ConstrainX ? ConstrainTo.position.x : transform.position.x;
            float y = ConstrainY ? ConstrainTo.position.y : transform.position.y;
            float z = ConstrainZ ? ConstrainTo.position.z : transform.position.z;

            // Example: target at x=10 and object at x=4 when captured gives offset 6; if the
            // target moves to x=15, the object goes to 15-6=9.
            if (MaintainRelativeDistance)
            {
                if (ConstrainX)
                {
                    x -= _relativeDistance.x;
                }
                if (ConstrainY)
                {
                    y -= _relativeDistance.y;
                }
                if (ConstrainZ)
                {
                    z -= _relativeDistance.z;
                }
            }
            
            return new Vector3(x, y, z);
        }

        private void Update()
        {
            if (ConstrainTo == null)
            {
                return;
            }

            transform.position = CalcTargetPosition();
        }
    }
}
