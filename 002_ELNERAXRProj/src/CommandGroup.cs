/*
 * Composite command that treats several commands as one undo step; UndoManager creates one for
 * BeginGroup and when it appends to an entry that is not already a group.
 */
using System.Collections.Generic;
using System.Linq;

namespace ELNERA.XRProj
{
    public class CommandGroup : ICommandUndoRedo
    {
        private readonly List<ICommandUndoRedo> _commands = new List<ICommandUndoRedo>();
        public IReadOnlyList<ICommandUndoRedo> Commands => _commands;

        public CommandGroup() { }
    
        public CommandGroup(ICommandUndoRedo command)
        {
            AppendCommand(command);
        }

        public void AppendCommand(ICommandUndoRedo command)
        {
            _commands.Add(command);
        }

        public void Do()
        {
            foreach (var cmd in _commands)
            {
                cmd.Do();
            }
        }

        public void Undo()
        {
            // Undoes in reverse order of insertion, so a later command that built on an earlier
            // one is reverted first.
            for (int i = _commands.Count - 1; i >= 0; i--)
            {
                _commands[i].Undo();
            }
        }

        public bool CheckGroup(string group)
        {
            // True if any child has the tag; an empty group always returns false.
            return _commands.Any(c => c.CheckGroup(group));
        }

        public void Dispose()
        {
            foreach (var command in _commands)
            {
                command.Dispose();
            }
        }
    }
}
