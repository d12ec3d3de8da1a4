using System.Collections.Generic;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Registered for XRProcedure; it adds no entries at present.
    /// </summary>
    [HierarchyContextMenuTarget(typeof(XRProcedure), 0)]
    public class ProcedureContextMenu : HierarchyContextMenu
    {
        public override void AddMenuItems(ContextMenuBuilder contextMenu, IReadOnlyList<Transform> selection)
        {
        }
        
    }
}
