using Battlehub.UIControls;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public static class DrawablesHelpers
    {
        /// <summary>
        /// Makes a drawable of type T for the node; a procedure drawable is also given the
        /// procedure it belongs to (genericData). Init runs last.
        /// </summary>
        public static T BuildAndInit<T>(this TimelineNode node, object genericData = null) where T : IBaseTimelineDrawable, new()
        {
            var drawable = new T();
            drawable.DataItem = node;
            if (drawable is IProcedureDrawable procedureDrawable && genericData is XRProcedure procedure)
            {
                procedureDrawable.Procedure = procedure;
            }

            drawable.Init();
            return drawable;
        }

        /// <summary>
        /// The id the lists key a drawable by: its node's instance id.
        /// </summary>
        public static int GetId(this IWrapper drawable) => drawable.DataItem.GetInstanceID();

        public static T CastAs<T>(this IWrapper drawable) where T : TimelineNode => (T)drawable.DataItem;

        public static float GetEndTime(this IClipDrawable clip) => clip.Start + clip.Duration;

        /// <summary>
        /// The drawer shown in the tree view's row of the track, or null while the track has no row.
        /// </summary>
        public static T GetTrackDrawer<T>(VirtualizingTreeView treeView, ITrackDrawable track) where T : TrackViewDrawer
        {
            var container = treeView.GetItemContainer(track);
            if (container == null)
            {
                return null;
            }

            var item = container.GetComponent<TrackViewItem>();
            return item != null ? item.Drawer as T : null;
        }
    }
}
