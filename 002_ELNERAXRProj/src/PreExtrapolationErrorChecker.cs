/*
 * Flags timeline clips whose pre-extrapolation setting disagrees with what it should be. Clips are
 * grouped per animated target. A clip should have pre-extrapolation only if no clip before it in
 * its target's list animates any of the same properties. Analyze yields an error for each
 * mismatch, and the public ShouldEnablePreExtrapolation answers the same question for one clip.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ModestTree;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class PreExtrapolationErrorChecker : IAnimationErrorChecker
    {
        public IEnumerable<IAnimationError> Analyze(IReadOnlyList<IClipAnalysisData> analyzeData)
        {
            var groupedData = ExtrapolationErrorUtils.GroupClipsByTarget(analyzeData);

            foreach (var target in groupedData.Keys)
            {
                IReadOnlyList<ExtrapolationAnalysisData> dataList = groupedData[target];

                for (int i = 0; i < dataList.Count; i++)
                {
                    ExtrapolationAnalysisData data = dataList[i];
                    TimelineClipWithExtrapolation extrapolationClip = data.ExtrapolationClip;

                    // Mismatches are reported both ways: expected on but off, and expected off but
                    // on.
                    if (ShouldEnablePreExtrapolation(i, dataList) != extrapolationClip.HasPreExtrapolation)
                    {
                        yield return new PreExtrapolationError(data);
                    }
                }
            }
        }

        public bool ShouldEnablePreExtrapolation(TimelineClipWithExtrapolation clip, Component target, IReadOnlyList<IClipAnalysisData> analysisData)
        {
            // Regroups the full data on every call.
            Dictionary<Component, IReadOnlyList<ExtrapolationAnalysisData>> trackClipsByTarget = ExtrapolationErrorUtils.GroupClipsByTarget(analysisData);
            // The indexer throws if the target has no clips in the data.
            IReadOnlyList<ExtrapolationAnalysisData> clipDataList = trackClipsByTarget[target];
            int clipIndex = clipDataList.IndexOf(item => item.Clip == clip);
            
            return ShouldEnablePreExtrapolation(clipIndex, clipDataList);
        }

        private bool ShouldEnablePreExtrapolation(int clipIndex, IReadOnlyList<ExtrapolationAnalysisData> dataList)
        {
            ExtrapolationAnalysisData data = dataList[clipIndex];
            IReadOnlyList<AnimatedProperty> properties = data.GetAnimatedProperties();

            // Walks back over earlier clips. With A animating position, B rotation and C position,
            // A and B return true and C returns false.
            for (int i = clipIndex - 1; i >= 0; i--)
            {
                ExtrapolationAnalysisData prevClipData = dataList[i];
                IReadOnlyList<AnimatedProperty> prevClipProperties = prevClipData.GetAnimatedProperties();

                foreach (var targetProp in properties)
                {
                    if (prevClipProperties.Any(p => p.Id == targetProp.Id))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
