/*
 * Keeps undo and redo history as two stacks of commands, moving a command from one stack to the
 * other as Ctrl+Z and Ctrl+Y undo or redo it. New commands go onto the undo stack and drop the
 * redo history. While a group is open, a nesting counter makes them fold into the CommandGroup on
 * top instead, so one undo reverts them all. Changes are announced as UndoStackChanged events
 * through the injected event system, and both stacks are disposed and emptied when the project or
 * a scene unloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using ELNERA.XRPlatform;
using ELNERA.XRProj.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Event raised after the history changes; it carries the manager's own undo stack object
    /// rather than a snapshot, so listeners see its current contents.
    /// </summary>
    public struct UndoStackChanged : IEvent
    {
        public Stack<ICommandUndoRedo> Stack { get; }

        public UndoStackChanged(Stack<ICommandUndoRedo> stack)
        {
            Stack = stack;
        }
    }

    public class UndoManager : MonoBehaviour, IUndoManager
    {
        /// <summary>
        /// Depth of open grouping: each BeginGroup and each AppendCommand call adds one, and while
        /// it is above zero AddCommand appends instead of pushing a new entry.
        /// </summary>
        private int _appendGroupFlagCount;

        private bool AutoAppend => _appendGroupFlagCount > 0;

        public Stack<ICommandUndoRedo> UndoStack { get; } = new Stack<ICommandUndoRedo>();
        public Stack<ICommandUndoRedo> RedoStack { get; } = new Stack<ICommandUndoRedo>();

        public const int STACK_LIMIT = 100;

        public bool Undoing { get; private set; }
        public bool Redoing { get; private set; }

        private IHotkeyManager _hotkeys;

        private IEventSystem _eventSystem;

        private ICommandUndoRedo _current;

        /// <summary>
        /// Found lazily and cached; the Unity null check means a destroyed instance is searched for
        /// again, and the result is null when no UndoManager exists in the loaded scenes.
        /// </summary>
        public static UndoManager Instance => Internal_GetInstance();

        [Inject]
        public void Constructor(IHotkeyManager hotkeyManager, IEventSystem eventSystem)
        {
            _hotkeys = hotkeyManager;
            _eventSystem = eventSystem;
        }

        #region MonoBehaviour 

        private void Awake()
        {
            // Uses _hotkeys and _eventSystem, so Constructor must have been injected before Awake
            // runs.
            _hotkeys.RegisterCommand("Undo", string.Empty, false, TryUndo, KeyCode.Z, HotkeyFlags.Ctrl);
            _hotkeys.RegisterCommand("Redo", string.Empty, false, TryRedo, KeyCode.Y, HotkeyFlags.Ctrl);
            
            _eventSystem.AddListener<ProjectUnloadedEvent>(loaded => ClearStack());
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }

        protected void OnDestroy()
        {
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
        }

        #endregion

        private void OnSceneUnloaded(Scene scene)
        {
            ClearStack();
        }

        public void TryUndo()
        {
            // Refuses to start another undo while the last command run is an AsyncCommand still in
            // progress.
            if (_current is AsyncCommand {OngoingOperation: true })
            {
                return;
            }
            
            Undo();
        }
        
        public void TryRedo()
        {
            if (_current is AsyncCommand {OngoingOperation: true })
            {
                return;
            }
            
            Redo();
        }

        public void ClearStack()
        {
            DisposeStack(UndoStack);
            DisposeStack(RedoStack);
        }

        private void DisposeStack(Stack<ICommandUndoRedo> commands)
        {
            // Each command is disposed before the stack is emptied, so commands dropped from
            // history can release what they hold.
            foreach (var command in commands)
            {
                command.Dispose();
            }

            commands.Clear();
        }

        private void Redo()
        {
            if (RedoStack.Count == 0)
            {
                return;
            }

            // Redoing stays true only while cmd.Do runs, so code reached from the command can tell
            // a redo from a first execution.
            Redoing = true;

            var cmd = RedoStack.Pop();
            _current = cmd;
            cmd.Do();
            // The command moves to the undo stack only after it has run, so the same entry can be
            // undone next.
            UndoStack.Push(cmd);

            Redoing = false;
            StackUpdated();
        }

        private void Undo()
        {
            if (UndoStack.Count == 0)
            {
                return;
            }

            // Undoing is raised around cmd.Undo in the same way Redoing is raised around redo.
            Undoing = true;

            var cmd = UndoStack.Pop();
            _current = cmd;
            cmd.Undo();
            RedoStack.Push(cmd);

            Undoing = false;
            StackUpdated();
        }

        private void StackUpdated()
        {
            _eventSystem.Invoke(new UndoStackChanged(UndoStack));
        }

        /// <summary>
        /// Starts a group of commands. The commands will be groupped together until EndGroup is called.
        /// </summary>
        public void BeginGroup()
        {
            // Only the outermost BeginGroup pushes a new empty group; nested calls just deepen the
            // count. For example, two BeginGroup calls give one group and a count of 2, and only
            // the second EndGroup raises the change event.
            if (_appendGroupFlagCount == 0)
            {
                UndoStack.Push(new CommandGroup());
            }

            _appendGroupFlagCount++;
        }

        /// <summary>
        /// Starts a group of commands. The commands will be groupped together until EndGroup is called.
        /// </summary>
        public GroupScope BeginGroupScope()
        {
            BeginGroup();
            return new GroupScope(this);
        }

        public void EndGroup()
        {
            _appendGroupFlagCount--;
            if (_appendGroupFlagCount == 0)
            {
                StackUpdated();
            }
        }

        public void AddCommand(ICommandUndoRedo cmd, bool execute = false)
        {
            // Inside a group the command joins the group on top; otherwise it becomes its own undo
            // entry and any redo history is discarded.
            if (AutoAppend)
            {
                AppendCommand(cmd);
            }
            else
            {
                UndoStack.Push(cmd);
                RedoStack.Clear();
                StackUpdated();
            }

            // The command is recorded before it runs, so if Do adds more commands they land after
            // it in history.
            if (execute)
            {
                _current = cmd;
                cmd.Do();
            }
        }
     
        public void AppendCommand(ICommandUndoRedo command, bool execute = false)
        {
            // The count is raised while the command is appended and run, so any AddCommand made
            // from inside Do is folded into the same group.
            _appendGroupFlagCount++;
            Internal_Append(command);
            if (execute)
            {
                command.Do();
            }

            _appendGroupFlagCount--;
        }

        private void Internal_Append(ICommandUndoRedo command)
        {
            // With empty history there is nothing to join, so the command becomes the first plain
            // entry.
            if (UndoStack.Count == 0)
            {
                UndoStack.Push(command);
                RedoStack.Clear();
                StackUpdated();
                return;
            }

            // A plain top entry is wrapped into a new group with the appended command, so one undo
            // reverts both.
            if (!(UndoStack.Peek() is CommandGroup group))
            {
                group = new CommandGroup(UndoStack.Pop());
                UndoStack.Push(group);
            }

            group.AppendCommand(command);
            RedoStack.Clear();
        }
        
        /// <summary>
        /// Appends an action command to the last created command group.
        /// </summary>
        /// <param name="do">Redo action.</param>
        /// <param name="undo">Undo action.</param>
        /// <param name="execute">Should the command be executed after creation.</param>
        public void AppendCommand(Action @do, Action undo, bool execute = false)
        {
            AppendCommand(new ActionCommand(@do, undo), execute);
        }

        public void AddAsyncCommand(Func<IEnumerator> redo, Func<IEnumerator> undo, bool execute = false, string group = "")
        {
            var cmd = new AsyncCommand(redo, undo, group);
            AddCommand(cmd, execute);
        }

        /// <summary>
        /// Adds an action command to the undo stack.
        /// </summary>
        /// <param name="do">Redo action.</param>
        /// <param name="undo">Undo action.</param>
        /// <param name="execute">Should the command be executed after creation.</param>
        /// <param name="group">Group tag.</param>
        public void AddCommand(Action @do, Action undo, bool execute = false, string group = "")
        {
            AddCommand(new ActionCommand(@do, undo, group), execute);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private void Internal_SetAutoAppend(bool value)
        {
            // Sets the depth to exactly 1 or 0, discarding any nesting count; when switched on,
            // the code below ensures the top entry is a group to append into.
            _appendGroupFlagCount = value ? 1 : 0;
            if (!AutoAppend)
            {
                return;
            }
            
            ICommandUndoRedo cmd;
            if (UndoStack.Count == 0)
            {
                cmd = new CommandGroup();
            }
            else
            {
                cmd = UndoStack.Pop();
                if (cmd is not CommandGroup)
                {
                    cmd = new CommandGroup(cmd);
                }
            }

            UndoStack.Push(cmd);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private static UndoManager _instance;

        private static UndoManager Internal_GetInstance()
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<UndoManager>();
            }

            return _instance;
        }
    }
}
