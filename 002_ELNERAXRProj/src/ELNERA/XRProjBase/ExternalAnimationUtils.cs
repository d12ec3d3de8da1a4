using System.Collections.Generic;

namespace ELNERA.XRProjBase
{
    public static class ExternalAnimationUtils
    {
        /// <summary>
        /// One animation per imported clip, named after it, holding a track on the animator that
        /// plays the clip once from 0 for its length.
        /// </summary>
        public static List<XRAnimation> CreateExternalAnimations(this ExternalAnimator animator)
        {
            var animations = new List<XRAnimation>();
            foreach (var clip in animator.GetClips())
            {
                var animation = XRAnimation.Create(clip.name);
                var track = TrackTemplates.CreateTrack<ExternalAnimationTrack>(animation, animator);
                track.ClipName = clip.name;
                track.AddClip(0f, clip.length);
                animations.Add(animation);
            }
            return animations;
        }
    }
}
