/*
 * Finds the drawable for a timeline node by a depth-first search through the group drawables. The
 * search starts from the tree view's first item, which is taken as the root group.
 */
using Battlehub.UIControls;
using ELNERA.XRProjBase;
using System.Linq;

namespace ELNERA.XRProj
{
    public static class UITrackHelpers
    {
        public static ITrackDrawable FindDrawable(this VirtualizingTreeView hierarchy, TimelineNode node)
        {
            return Internal_FindDrawable((IGroupDrawable)(hierarchy.Items[0]), node);
        }

        private static ITrackDrawable Internal_FindDrawable(IGroupDrawable parentGroup, TimelineNode item)
        {
            // A group is matched against the node before any of its children are checked.
            if (parentGroup.DataItem == item)
            {
                return parentGroup;
            }

            ITrackDrawable[] tracks = parentGroup.GetChildTracks().ToArray();

            foreach (ITrackDrawable track in tracks)
            {
                if (track.DataItem == item)
                {
                    return track;
                }

                if (track is IGroupDrawable group)
                {
                    ITrackDrawable foundItem = Internal_FindDrawable(group, item);

                    if (foundItem != null)
                    {
                        return foundItem;
                    }
                }
            }

            // Null means the node is in no branch of this group, so the calling loop goes on with
            // the next sibling.
            return null;
        }
    }
}
