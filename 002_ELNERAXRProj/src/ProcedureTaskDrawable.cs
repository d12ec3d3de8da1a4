/*
 * Draws a procedure task both as a clip and as a group of step tracks. The task clip's start is
 * worked out from the procedure, and its length is the task's Duration. The group's children are
 * the task's steps, each built as a StepTrackDrawable. Adding, inserting and removing tracks edit
 * the task's step list directly. Nested groups become further TaskGroupDrawables. Every child is
 * built with this drawable's Procedure passed along, so start times resolve against the same
 * procedure.
 */
using ELNERA.XRProjBase;
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class TaskClipDrawable : BaseProcedureClipDrawable<ProcedureTask>
    {
        public override Color BaseColor => new(0.1725f, 0.4313f, 0.7725f); // 2c6ec5

        /// <summary>
        /// The start depends on where the task sits in Procedure, so Procedure must be set before
        /// the timeline reads Start.
        /// </summary>
        protected override float Internal_GetStart()
        {
            return ProceduresHelper.CalculateStart(GenericData, Procedure);
        }

        protected override float Internal_GetDuration()
        {
            return GenericData.Duration;
        }
    }

    public class TaskGroupDrawable : BaseProcedureGroupDrawable<ProcedureTask, TaskStep>
    {
        public override IClipDrawable BuildClip(TimelineNode item)
        {
            return DrawablesHelpers.BuildAndInit<TaskClipDrawable>(item, Procedure);
        }

        protected override IEnumerable<TimelineNode> GetDataChildren()
        {
            return GenericData.Steps;
        }

        public override void Data_InsertTrack(int index, TaskStep data)
        {
            GenericData.InsertStep(index, data);
        }

        public override void Data_AddTrack(TaskStep data)
        {
            GenericData.AddStep(data);
        }

        public override void Data_RemoveTrack(TaskStep data)
        {
            GenericData.RemoveStep(data);
        }

        /// <summary>
        /// Unlike the procedure level, nested groups are allowed here and are drawn as tasks.
        /// </summary>
        protected override IGroupDrawable Internal_BuildGroupDrawable(TimelineNode data)
        {
            return DrawablesHelpers.BuildAndInit<TaskGroupDrawable>(data, Procedure);
        }

        protected override ITrackDrawable Internal_BuildTrackDrawable(TimelineNode data)
        {
            return DrawablesHelpers.BuildAndInit<StepTrackDrawable>(data, Procedure);
        }
    }
}
