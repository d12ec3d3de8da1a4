using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a XR Animation instance. 
    /// </summary>
    [DefaultFolder("Animations")]
    public class XRAnimation : TrackGroup, IXRTimeline
    {
        /// <summary>
        /// Smallest time step used for the animation, in the same units as Start and Duration.
        /// </summary>
        public const float MIN_TIME_UNIT = 0.25f;

        [SerializeField]
        private bool _exposed;

        [SerializeField]
        private string _description;

        /// <summary>
        /// Does the animation appear in a list of available animation.
        /// </summary>
        public bool Exposed
        {
            get => _exposed;
            set => _exposed = value;
        }

        /// <summary>
        /// A simple description for an XRAnimation.
        /// </summary>
        public string Description
        {
            get => _description;
            set => _description = value;
        }

        public string Name => name;
        
        /// <summary>
        /// An animation always starts at time zero, so its duration is its latest child end time
        /// rather than end minus start.
        /// </summary>
        protected override float Internal_GetDuration()
        {
            return CalcEndTime();
        }
        
        protected override float Internal_GetStart()
        {
            return 0;
        }

        /// <summary>
        /// Left empty so the start of a whole animation stays fixed at zero.
        /// </summary>
        protected override void Internal_SetStart(float value)
        {
        }

        /// <summary>
        /// Create a new instrance of a XRAnimation.
        /// </summary>
        /// <param name="name">A name to identify the animation.</param>
        /// <returns>A new instance of an <see cref="XRAnimation"/>.</returns>
        public static XRAnimation Create(string name = null)
        {
            return XRNode.New<XRAnimation>(name);
        }
    }
}
