/*
 * Adapts a GroupPresetObject to ITrackTemplate, so a saved preset can be added like any other
 * track template, under the Template group with an XRObject target.
 */
using System;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class GroupPresetTemplate : ITrackTemplate
    {
        private readonly GroupPresetObject _groupPresetObject;
        public string Group => "Template";
        public string Name => _groupPresetObject.Id;
        public Type TargetType => typeof(XRObject);
        
        public GroupPresetTemplate(GroupPresetObject groupPresetObject)
        {
            _groupPresetObject = groupPresetObject;
        }
        
        /// <summary>
        /// Each call loads a fresh copy and points every ActionTrack in it at the matching
        /// component on target. When target lacks that component, the track's Target is left null.
        /// </summary>
        public TimelineTrack CreateTrack(Component target)
        {
            TrackGroup trackGroup = _groupPresetObject.LoadFilePreset().GetComponent<TrackGroup>();
            foreach (var action in trackGroup.GetComponentsInChildren<ActionTrack>())
            {
                action.Target = target.GetComponent(action.TargetType);
            }
            return trackGroup;
        }

        [Obsolete("Remove not Used")]
        bool ITrackTemplate.Contains<T>()
        {
            return true;
        }
    }
}
