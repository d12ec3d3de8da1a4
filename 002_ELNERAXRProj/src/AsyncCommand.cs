/*
 * Undoable command whose do and undo steps are coroutines run on the shared CoroutineExecutor. Do
 * and Undo return as soon as the coroutine has started. OngoingOperation stays true until the
 * routine's enumerator finishes, and UndoManager.TryUndo and TryRedo read it to ignore hotkeys in
 * the meantime.
 */
using System;
using System.Collections;
using ELNERA.BaseUnity;

namespace ELNERA.XRProj
{
    public class AsyncCommand : ICommandUndoRedo
    {
        public bool                    OngoingOperation { get; private set; }
        public Func<IEnumerator>       DoRoutine    { get; }
        public Func<IEnumerator>       UndoRoutine { get; }
        public string                  Group { get; }

        public AsyncCommand(Func<IEnumerator> doRoutine, Func<IEnumerator> undoRoutine, string group)
        {
            Group = group;
            DoRoutine = doRoutine;
            UndoRoutine = undoRoutine;
        }

        public bool CheckGroup(string group) => group == Group;

        public void Do()
        {
            OngoingOperation = true;
            CoroutineExecutor.Instance.StartCoroutine(DoCoroutine());
        }

        public void Undo()
        {
            OngoingOperation = true;
            CoroutineExecutor.Instance.StartCoroutine(UndoCoroutine());
        }

        private IEnumerator DoCoroutine()
        {
            // Yielding the nested enumerator makes the Unity coroutine wait for the whole routine
            // before the flag is cleared.
            yield return DoRoutine.Invoke();
            OngoingOperation = false;
        }

        private IEnumerator UndoCoroutine()
        {
            yield return UndoRoutine.Invoke();
            OngoingOperation = false;
        }

        public void Dispose()
        {
            
        }
    }
}
