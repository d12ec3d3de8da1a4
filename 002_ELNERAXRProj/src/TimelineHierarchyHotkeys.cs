/*
 * Supplies hierarchy hotkeys for timeline groups and tracks, with TimelineParenting deciding
 * reparenting.
 */
namespace ELNERA.XRProj
{
	public class TimelineHierarchyHotkeys : HierarchyHotkeys<IGroupDrawable, ITrackDrawable>
	{
		protected override IParentingHandler<IGroupDrawable, ITrackDrawable> GetParentingMode()
		{
			return new TimelineParenting();
		}
	}
}
