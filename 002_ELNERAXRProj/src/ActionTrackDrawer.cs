using System;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using JetBrains.Annotations;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// The base track drawer, meant only to draw tracks that can be sorted in the track group hierarchy. For actions,
    /// this will draw tracks where animation data can be input to components that extend Action.
    /// </summary>
    public class ActionTrackDrawer : ComponentTrackViewDrawer
    {
        public override Type ComponentType => typeof(ActionTrack);
        protected ActionTrack Track;

        private DraggableObjectHighlight _dropHandler;
        
        /// <summary>
        /// Reads through Track, so it is only valid after OnInit has set the track.
        /// </summary>
        protected IReadOnlyList<TimelineClip> Clips => Track.Clips;

        protected override void Awake()
        {
            base.Awake();
            _dropHandler = GetComponentInChildren<DraggableObjectHighlight>();
        }

        public override void OnInit(TimelineNode comp)
        {
            // The track is set before the base init, which may call GetTarget or GetTargetType.
            Track = (ActionTrack) comp;
            UpdateInputVisibility();
            base.OnInit(comp);
        }

        public override void OnDrop(DropInfo<IGroupDrawable, ITrackDrawable> info)
        {
            UpdateInputVisibility();
        }

        /// <summary>
        /// Input and drop highlight are always enabled, whatever was dropped.
        /// </summary>
        private void UpdateInputVisibility()
        {
            Input.Interactable = true;
            _dropHandler.enabled = true;
        }

        /// <summary>
        /// Left empty on purpose, so the base Dispose is not called for action tracks.
        /// </summary>
        public override void Dispose()
        {
        }

        /// <summary>
        /// Should be overridden to determine the type that this action tack uses
        /// </summary>
        protected override Type GetTargetType()
        {
            return Track.TargetType;
        }

        protected override Component GetTarget()
        {
            return Track.Target;
        }

        protected override void SetTarget(Component target)
        {
            Track.Target = target;
        }
    }
}
