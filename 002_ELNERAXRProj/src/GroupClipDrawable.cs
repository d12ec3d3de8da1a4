/*
 * Draws a TrackGroup as a clip, colored by how deep the group sits.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj {
    public class GroupClipDrawable : BaseClipDrawable<TrackGroup> {

        private static readonly Color[] Colors = new Color[] {
            new Color(0.1176f, 0.2671f, 0.4745f),
            new Color(0.1725f, 0.4313f, 0.7725f),
            new Color(0.3931f, 0.6101f, 0.8962f)
        };

        /// <summary>
        /// Depth is clamped to the palette: depth 0 picks the first color, depth 5 picks the third.
        /// </summary>
        public override Color BaseColor => Colors[Mathf.Clamp(GenericItem.GetDepth(), 0, Colors.Length - 1)];
    }
}
