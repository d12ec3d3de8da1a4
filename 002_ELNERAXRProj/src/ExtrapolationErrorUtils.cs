/*
 * Prepares clip data for extrapolation checks. GroupClipsByTarget buckets every analyzed clip by
 * its track's target component and keeps, per target, only clips that support extrapolation and
 * are not external animation clips. A target whose clips are all filtered out still gets a key
 * with an empty list. Each kept clip is wrapped in ExtrapolationAnalysisData, which exposes it
 * already cast to the extrapolation type and can narrow the track's animated properties to those
 * the clip actually keys.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public static class ExtrapolationErrorUtils
    {
        public static Dictionary<Component, IReadOnlyList<ExtrapolationAnalysisData>> GroupClipsByTarget(
            IReadOnlyList<IClipAnalysisData> analyzeData)
        {
            return analyzeData.GroupBy(d => d.Track.Target)
                .ToDictionary(group => group.Key, GetClipsData);

            IReadOnlyList<ExtrapolationAnalysisData> GetClipsData(IGrouping<Component, IClipAnalysisData> group)
            {
                return group
                    .Where(IsValidClip)
                    .Select(c => new ExtrapolationAnalysisData(c))
                    .ToList();
            }

            bool IsValidClip(IClipAnalysisData data)
            {
                return data.Clip is TimelineClipWithExtrapolation && !(data.Clip is ExternalAnimationClip);
            }
        }
    }

    /// <summary>
    /// Copies the animation, track and clip of an analysis entry and holds the clip cast to the
    /// extrapolation type, which is null when the cast fails.
    /// </summary>
    public struct ExtrapolationAnalysisData : IClipAnalysisData
    {
        public XRAnimation Animation { get; }
        public ActionTrack Track { get; }
        public TimelineClip Clip { get; }
        public TimelineClipWithExtrapolation ExtrapolationClip { get; }

        public ExtrapolationAnalysisData(IClipAnalysisData data)
        {
            // Clearing the struct first satisfies the rule that every field is assigned before the
            // constructor reads Clip.
            this = default;
            Animation = data.Animation;
            Track = data.Track;
            Clip = data.Clip;
            ExtrapolationClip = Clip as TimelineClipWithExtrapolation;
        }

        /// <summary>
        /// Starts from a copy of the track's properties, so removals never touch the track. Only
        /// transform clips are narrowed, per channel: if no key uses position, LocalPosition is
        /// removed, and likewise rotation and scale. Example: keys that use only position leave
        /// LocalPosition and drop LocalRotation and LocalScale. Any other clip type returns the
        /// full list.
        /// </summary>
        public IReadOnlyList<AnimatedProperty> GetAnimatedProperties()
        {
            List<AnimatedProperty> trackProps = Track.AnimatedProperties.ToList();
            
            if (Clip is TransformClip transformClip)
            {
                var keys = transformClip.Keys;
                RemoveProps(keys.Any(k => k.Data.UsePosition), "LocalPosition");
                RemoveProps(keys.Any(k => k.Data.UseRotation), "LocalRotation");
                RemoveProps(keys.Any(k => k.Data.UseScale), "LocalScale");
            }

            return trackProps;
            
            // Removes every property with that Id only when no key uses the channel.
            void RemoveProps(bool use, string name)
            {
                if (!use)
                {
                    trackProps.RemoveAll(prop => prop.Id == name);
                }
            }
        }
    }
}
