/*
 * Adds a settable Procedure to the base track and group drawables, which lets IProcedureDrawable
 * children be given the procedure they belong to.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public abstract class BaseProcedureTrackDrawable<TTrack> : BaseTrackDrawable<TTrack>, IProcedureDrawable
        where TTrack : TimelineNode
    {
        public XRProcedure Procedure { get; set; }
    }
    
    public abstract class BaseProcedureGroupDrawable<TGroup, TTrack> : BaseGroupTrackDrawable<TGroup, TTrack>, IProcedureDrawable
        where TGroup : TimelineNode
        where TTrack : TimelineNode
    {
        public XRProcedure Procedure { get; set; }
    }
}
