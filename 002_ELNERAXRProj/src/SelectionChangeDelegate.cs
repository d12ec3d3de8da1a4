/*
 * Signature for selection-change handlers, which receive the selected timeline nodes and the kind
 * of selection.
 */
using System.Collections.Generic;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public delegate void SelectionChangeDelegate(List<TimelineNode> selectedItems, SelectionType selectionType);
}
