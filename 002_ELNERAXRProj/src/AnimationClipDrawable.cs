/*
 * Draws a TimelineClip in one fixed color, the same as the deepest group color.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj {
    public class AnimationClipDrawable : BaseClipDrawable<TimelineClip> {

        public override Color BaseColor => new Color(0.3931f, 0.6101f, 0.8962f);
    }
}
