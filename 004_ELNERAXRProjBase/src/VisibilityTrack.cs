using System.Collections.Generic;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a track item that shows or hides an <see cref="XRObject"/>.
    /// </summary>
    public class VisibilityTrack : ActionTrack<XRObject, VisibilityClip>
    {
        protected override IEnumerable<string> Internal_GetAnimatedPropertyNames()
        {
            // The object's own active state is kept, so it can be restored after the track runs.
            yield return nameof(XRObject.IsActive);
        }
    }
}
