/*
 * Adds and deletes timeline tracks as undoable commands that keep the group drawables and the tree
 * view in step. Each command finds the drawable again from its TimelineNode through FindDrawable.
 * The tree view calls and the list redraw run only while the tree view is active and enabled.
 */
using Battlehub.UIControls;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public static class UITrackActions
    {
        public static ITrackDrawable AddNewTrack(VirtualizingTreeView hierarchy, UITrackList trackList, TimelineNode trackData, TimelineNode groupData, IUndoManager undo)
        {
            ITrackDrawable track = null;
            
            // track is assigned inside the do action, so the returned value is non-null only if
            // AddCommand runs that action before it returns.
            undo.AddCommand(() =>
            {
                track = Internal_AddTrack(hierarchy, trackList, groupData, trackData);
            }, () =>
            {
                Internal_RemoveTrack(hierarchy, trackList, trackData);
            }, true);

            return track;
        }
        
        public static void DeleteTrack(VirtualizingTreeView hierarchy, UITrackList trackList, TimelineNode trackData, IUndoManager undo)
        {
            // The parent, the index and the expanded state are captured before removal, so undo
            // can put the same drawable back at its old position and reopen it.
            ITrackDrawable track = UITrackHelpers.FindDrawable(hierarchy, trackData);
            IGroupDrawable group = track.Parent;
            int index = group.GetTrackIndex(track);

            bool wasExpanded = track is IGroupDrawable && hierarchy.IsExpanded(track);

            undo.AddCommand(() => 
            { 
                Internal_RemoveTrack(hierarchy, trackList, trackData);
            }, () =>
            {
                group.InsertTrack(index, track);
                if (hierarchy.isActiveAndEnabled)
                {
                    hierarchy.AddChild(group, track);
                    hierarchy.ItemAdded(group, g => g.Parent);
                    trackList.Redraw();

                    if (wasExpanded)
                    {
                        hierarchy.Expand(track);
                    }
                }
            }, true);
        }

        private static ITrackDrawable Internal_AddTrack(VirtualizingTreeView hierarchy, UITrackList trackList, TimelineNode groupData, TimelineNode trackData)
        {
            // The group must already be reachable from the tree's first root item; otherwise
            // parentGroup is null and BuildTrack throws.
            IGroupDrawable parentGroup = (IGroupDrawable)UITrackHelpers.FindDrawable(hierarchy, groupData); 
            
            if (hierarchy.isActiveAndEnabled)
            {
                hierarchy.ScrollIntoView(parentGroup);
            }

            // The model is updated first, and the tree view is told only afterwards, when it is
            // active.
            var newTrack = parentGroup.BuildTrack(trackData);
            parentGroup.AddTrack(newTrack);

            if (hierarchy.isActiveAndEnabled)
            {
                hierarchy.AddChild(parentGroup, newTrack);
                hierarchy.ItemAdded(parentGroup, group => group.Parent);

                // New group tracks start out expanded.
                if (newTrack is IGroupDrawable)
                {
                    hierarchy.Expand(newTrack);
                }

                hierarchy.ScrollIntoView(newTrack);

                trackList.Redraw();
            }
            
            return newTrack;
        }

        private static void Internal_RemoveTrack(VirtualizingTreeView hierarchy, UITrackList trackList, TimelineNode trackData)
        {
            // The drawable is looked up by its data rather than kept from the add, so undo and
            // redo act on whatever drawable is current for that node.
            ITrackDrawable track = UITrackHelpers.FindDrawable(hierarchy, trackData);
            IGroupDrawable parentGroup = track.Parent;
            parentGroup.RemoveTrack(track);

            if (hierarchy.isActiveAndEnabled)
            {
                hierarchy.RemoveChild(parentGroup, track);
                trackList.Redraw();
            }
        }
    }
}
