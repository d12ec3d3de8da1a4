/*
 * Base type for providers that add entries to the hierarchy context menu for a selection.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProj
{
    public abstract class HierarchyContextMenu
    {
        public abstract void AddMenuItems(ContextMenuBuilder contextMenu, IReadOnlyList<Transform> selection);
    }
}
