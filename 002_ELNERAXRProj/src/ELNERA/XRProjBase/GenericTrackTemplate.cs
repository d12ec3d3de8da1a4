/*
 * Generic track template named after its track type and targeting components of TTarget.
 * CreateTrack builds the track through TrackTemplates and adds one clip. Contains builds a
 * template once with a null target, caches it, and asks its children for the queried type.
 */
using System;
using ELNERA.XRProj;
using JetBrains.Annotations;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Default implementation of a track template
    /// </summary>
    public class GenericTrackTemplate<TTrack, TTarget> : ITrackTemplate where TTrack : ActionTrack where TTarget : Component
    {
        public string Group { get; }
        public string Name => typeof(TTrack).Name;
        public Type TargetType => typeof(TTarget);
        private TimelineTrack _cacheTemplate;

        public GenericTrackTemplate(string group)
        {
            Group = group;
        }
        
        public virtual TimelineTrack CreateTrack(Component target)
        {
            TTrack track = TrackTemplates.CreateTrack<TTrack>(target);
            track.AddClip(track.CreateClip(0f, 1f));
            return track;
        }

        public bool Contains<T>() where T : IActionTrack
        {
            if (_cacheTemplate == null)
            {
                _cacheTemplate = CreateTrack(null);
                // HideAndDontSave keeps the cached template out of the hierarchy and out of saved
                // scenes.
                _cacheTemplate.gameObject.hideFlags = HideFlags.HideAndDontSave;
            }
            return _cacheTemplate.ContainsOnChildren<T>();
        }
    }
}
