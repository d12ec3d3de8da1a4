/*
 * Draws an XRProcedure as a timeline group whose tracks are its tasks. The procedure itself gets a
 * ProcedureClipDrawable and each task gets a TaskGroupDrawable. Track insert, add and remove calls
 * are forwarded to the procedure's task list, and Duration reads the procedure's own duration.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using System;
using System.Collections.Generic;

namespace ELNERA.XRProj
{
    public class ProcedureGroupDrawable : BaseGroupTrackDrawable<XRProcedure, ProcedureTask>, ITimelineDrawable
    {
        public float Duration => GenericData.Duration;

        public override IClipDrawable BuildClip(TimelineNode item)
        {
            return DrawablesHelpers.BuildAndInit<ProcedureClipDrawable>(item, GenericData);
        }

        protected override IEnumerable<TimelineNode> GetDataChildren()
        {
            // The group's children come straight from the procedure's task list.
            return GenericData.Tasks;
        }

        public override void Data_InsertTrack(int index, ProcedureTask data)
        {
            GenericData.InsertTask(index, data);
        }

        public override void Data_AddTrack(ProcedureTask data)
        {
            GenericData.AddTask(data);
        }

        public override void Data_RemoveTrack(ProcedureTask data)
        {
            GenericData.RemoveTask(data);
        }

        protected override IGroupDrawable Internal_BuildGroupDrawable(TimelineNode data)
        {
            // Child data are tasks, so a request for a nested group drawable is rejected with
            // NotSupportedException.
            throw new NotSupportedException("There shouldn't be a Procedure inside a procedure");
        }

        protected override ITrackDrawable Internal_BuildTrackDrawable(TimelineNode data)
        {
            // Each task track is built and initialised with the owning procedure passed alongside
            // the task node.
            return DrawablesHelpers.BuildAndInit<TaskGroupDrawable>(data, GenericData);
        }
    }
}
