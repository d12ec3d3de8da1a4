/*
 * Which direction an undo command runs: do or undo.
 */
namespace ELNERA.XRProj
{
    public enum UndoTask
    {
        Do,
        Undo
    }
}
