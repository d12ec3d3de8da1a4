/*
 * Draws a single task step on the timeline. The clip's start is worked out from its position
 * within the procedure, and its length is the step's own Duration. Each step track holds exactly
 * one clip, the step itself. Adding or removing clips throws, so the timeline cannot change how
 * many clips a step has.
 */
using ELNERA.XRProjBase;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class StepClipDrawable : BaseProcedureClipDrawable<TaskStep>
    {
        public override Color BaseColor => new(0.3931f, 0.6101f, 0.8962f);

        protected override float Internal_GetStart()
        {
            return ProceduresHelper.CalculateStart(GenericData, Procedure);
        }

        protected override float Internal_GetDuration()
        {
            return GenericData.Duration;
        }
    }

    public class StepTrackDrawable : BaseProcedureTrackDrawable<TaskStep>
    {
        private readonly TimelineNode[] _clips = new TimelineNode[1];

        /// <summary>
        /// A step track takes any clip it is offered.
        /// </summary>
        public override bool ValidateClip(IClipDrawable clip)
        {
            return true;
        }

        public override void Data_AddClip(TimelineNode clip)
        {
            throw new NotSupportedException();
        }

        public override void Data_RemoveClip(TimelineNode clip)
        {
            throw new NotSupportedException();
        }

        public override IClipDrawable BuildClip(TimelineNode item)
        {
            return DrawablesHelpers.BuildAndInit<StepClipDrawable>(item, Procedure);
        }

        /// <summary>
        /// The same one-slot array is refilled and returned on every call, so no memory is
        /// allocated. An earlier result still held by a caller now shows the current DataItem.
        /// </summary>
        public override IEnumerable<TimelineNode> GetDataClips()
        {
            _clips[0] = DataItem;
            return _clips;
        }
    }
}
