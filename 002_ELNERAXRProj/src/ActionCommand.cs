/*
 * Adapts plain delegates to ICommandUndoRedo so UndoManager can store them: Do, Undo and Dispose
 * each invoke their delegate and skip it if it is null, and CheckGroup matches the group tag by
 * exact string equality.
 */
using System;

namespace ELNERA.XRProj
{
    public class ActionCommand : ICommandUndoRedo
    {
        private readonly Action _do;
        private readonly Action _undo;
        private readonly Action _dispose;

        public string Group { get; }

        public ActionCommand(Action @do, Action undo, string group = "")
        {
            Group = group;
            _do   = @do;
            _undo = undo;
        }
    
        /// <summary>
        /// Only this overload sets a dispose action; with the other one, Dispose does nothing.
        /// </summary>
        public ActionCommand(Action @do, Action undo, Action dispose, string group = "")
        {
            _do      = @do;
            _undo    = undo;
            _dispose = dispose;
            Group    = group;
        }

        public bool CheckGroup(string group) => group == Group;

        public void Do()
        {
            _do?.Invoke();
        }
    
        public void Undo()
        {
            _undo?.Invoke();
        }

        public void Dispose()
        {
            _dispose?.Invoke();
        }
    }
}
