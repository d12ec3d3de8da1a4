using System;
using ELNERA.XRProj;
using JetBrains.Annotations;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public abstract class ScriptableTrackTemplate : ScriptableObject, ITrackTemplate
    {
        [SerializeField] private string _group = "Task";
        [SerializeField] private string _name;
        private TimelineTrack _cache;
        
        public abstract System.Type TargetType { get; }
        
        public abstract TimelineTrack CreateTrack(Component target);
        
        public string Group => _group;
        public string Name => _name;
        
        /// <summary>
        /// Lazily builds the template once with no target and keeps it hidden and unsaved, so later
        /// calls only query its children. Asset template whose Group defaults to "Task".
        /// </summary>
        public bool Contains<T>() where T : IActionTrack
        {
            if (_cache == null)
            {
                _cache = CreateTrack(null);
                _cache.gameObject.hideFlags = HideFlags.HideAndDontSave;
            }
            return _cache.ContainsOnChildren<T>();
        }

        /// <summary>
        /// Unity calls Reset when the asset is created or reset, deriving the name from the class
        /// name; for DetachTrackTemplate the name becomes "Detach".
        /// </summary>
        protected virtual void Reset()
        {
            _name = GetType().Name.Replace("TrackTemplate", "");
        }
    }
}
