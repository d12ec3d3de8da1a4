/*
 * Lets a using block close an UndoManager group; the _disposed guard means repeated Dispose calls
 * lower the group counter only once per scope.
 */
using System;

namespace ELNERA.XRProj
{
    public class GroupScope : IDisposable
    {
        private readonly UndoManager _undoManager;
        private          bool        _disposed;

        internal GroupScope(UndoManager undoManager)
        {
            _undoManager = undoManager;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _undoManager.EndGroup();
        }
    }
}
