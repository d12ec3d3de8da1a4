using System;

namespace ELNERA.XRProj
{
    /// <summary>
    /// One step of the undo history: Do applies it, Undo reverses it, and Dispose releases what it
    /// holds when it leaves the history.
    /// </summary>
    public interface ICommandUndoRedo : IDisposable
    {
        void Do();
        void Undo();

        /// <summary>
        /// True when the command was recorded under the given group tag.
        /// </summary>
        bool CheckGroup(string group);
    }
}
