/*
 * Clip that spins its target a set number of turns about one axis, starting from an initial
 * rotation, with a direction flag and arrow gizmo settings. Gizmo holds the arrow spawned for the
 * clip while it is active.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class SpinClip : LoopableClip
    {
        /// <summary>
        /// Full revolutions over the clip's length; fractional values give partial turns.
        /// </summary>
        public float Turns;
         
        public TransformAxis Axis;
        
        [SerializeField]
        private SpinArrowData _arrowData = new SpinArrowData();
        
        [SerializeField]
        private Vector3 _initialRotation;

        [SerializeField]
        private bool _invert;

        public SpinArrowData ArrowData
        {
            get => _arrowData;
            set => _arrowData = value;
        }

        public bool Invert
        {
            get => _invert;
            set => _invert = value;
        }

        public Vector3 InitialRotation
        {
            get => _initialRotation;
            set => _initialRotation = value;
        }

        /// <summary>
        /// Set on enter and cleared on exit by SpinClipProcessor.
        /// </summary>
        public SpinArrowGizmo Gizmo { get; set; }

        public SpinClip()
        {
            
        }

        public SpinClip(float turns, bool invert, TransformAxis axis)
        {
            Turns = turns;
            Axis = axis;
            
            _invert = invert;
        }
    }
}
