namespace ELNERA.XRProj
{
    /// <summary>
    /// Applies a recorded change of a property in one direction (see <see cref="UndoTask"/>).
    /// </summary>
    public delegate void CustomUndoActionDelegate(UndoTask task);

    /// <summary>
    /// An input's owner that records the undo of its own property: StoreCurrentValue keeps the
    /// value before an edit, SaveUndo returns the action that applies the edit either way.
    /// </summary>
    public interface ICustomPropertyUndo
    {
        void StoreCurrentValue();
        CustomUndoActionDelegate SaveUndo();
    }
}
