/*
 * When an undo step is recorded: after a timeout or on submit.
 */
namespace ELNERA.XRProj
{
    public enum UndoSaveMode
    {
        Timeout,
        OnSubmit
    }
}
