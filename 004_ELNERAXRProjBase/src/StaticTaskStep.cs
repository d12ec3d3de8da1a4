/*
 * A TaskStep with no authored animation. Whenever Target is null, it creates an "Empty"
 * XRAnimation as a child, holding one LayerTrack with a clip of StaticDuration (3 by default).
 * Awake and the Target getter both make sure this placeholder exists. Setting StaticDuration
 * resizes the placeholder's clip.
 */
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class StaticTaskStep : TaskStep
    {
        private TimelineClip _clip;
        
        [SerializeField]
        private float _staticDuration = 3;
        public float StaticDuration
        {
            get => _staticDuration;
            set
            {
                // Ensures a target exists first; if the placeholder is created here, _clip is
                // already set.
                Internal_RefreshTarget();
                
                // A placeholder loaded with the scene keeps its clip under the step; a target
                // assigned from elsewhere is left untouched.
                if (_clip == null && base.Target.transform.parent == transform)
                    _clip = base.Target.GetComponentInChildren<TimelineClip>(true);
                // For a target that is not a child of this step, only the stored value changes.
                if (_clip != null)
                    _clip.Duration = value;
                _staticDuration = value;
            }
        }

        public override XRAnimation Target
        {
            get
            {
                Internal_RefreshTarget();
                
                return base.Target;
            }
            set => base.Target = value;
        }


        private void Awake()
        {
            Internal_RefreshTarget();
        }

        private void Internal_RefreshTarget()
        {
            // Reads base.Target directly, because the overridden getter would call back into this
            // method.
            var target = base.Target;
            if (target == null)
            {
                target = XRAnimation.Create("Empty");
                target.transform.parent = transform;

                LayerTrack track = target.Add<LayerTrack>();
                // The clip spans 0 to StaticDuration and is kept so the setter can resize it.
                _clip = track.AddClip(0, StaticDuration);

                base.Target = target;
            }
        }
    }
}
