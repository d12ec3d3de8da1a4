/*
 * Picks the frames that lie strictly between two timeline nodes in a frame list, ordered by
 * normalized time. SelectInBetweens finds the first frame showing each node and orders that pair
 * with GetMin and GetMax. It then keeps every frame whose time falls in the closed range and drops
 * the two end frames.
 */
using System.Collections.Generic;
using ELNERA.XRProjBase;
using System.Linq;
using UnityEngine;

namespace ELNERA.XRProj
{
    public static class FrameSelectionHelpers
    {
        public static List<UIFrameItem> SelectInBetweens(TimelineNode timeline1, TimelineNode timeline2, UIFrameList frameList)
        {
            var selectedFrames = new List<UIFrameItem>();

            var firstFrameWithTimeline1 = frameList.Where(aux => aux.Data == timeline1).FirstOrDefault();
            var firstFrameWithTimeline2 = frameList.Where(aux => aux.Data == timeline2).FirstOrDefault();

            var firstFrame = GetMin(firstFrameWithTimeline1, firstFrameWithTimeline2);
            var lastFrame = GetMax(firstFrameWithTimeline1, firstFrameWithTimeline2);

            // If either node has no frame, GetMin and GetMax return null and the list stays empty;
            // removing null from it changes nothing. Example: times 0.1 (node A), 0.3, 0.5 and 0.7
            // (node B) keep 0.1, 0.3, 0.5 and 0.7, and the removals below leave 0.3 and 0.5.
            if (firstFrame != null && lastFrame != null)
                selectedFrames = frameList.Where(auxFrame => auxFrame.Data.NormalizedTime >= firstFrame.Data.NormalizedTime && auxFrame.Data.NormalizedTime <= lastFrame.Data.NormalizedTime).ToList();

            // Only the two end frame objects are removed, so another frame sharing an end's exact
            // time stays in the result.
            selectedFrames.Remove(firstFrame);
            selectedFrames.Remove(lastFrame);

            return selectedFrames;
        }

        /// <summary>
        /// On equal times this returns frame2 and GetMax also returns frame2. The two ends are then
        /// the same frame, and only that frame is removed.
        /// </summary>
        static UIFrameItem GetMin(UIFrameItem frame1, UIFrameItem frame2)
        {
            if (frame1 == null || frame2 == null)
                return null;

            if (frame1.Data.NormalizedTime < frame2.Data.NormalizedTime)
                return frame1;

            return frame2;
        }

        static UIFrameItem GetMax(UIFrameItem frame1, UIFrameItem frame2)
        {
            if (frame1 == null || frame2 == null)
                return null;

            if (frame1.Data.NormalizedTime > frame2.Data.NormalizedTime)
                return frame1;

            return frame2;
        }
    }
}
