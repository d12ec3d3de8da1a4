/*
 * Lets an input control carry a settable custom undo handler for its property edits.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ELNERA.XRProj
{
    public interface IUndoInput {
        ICustomPropertyUndo CustomUndo { get; set; }
    }
}
