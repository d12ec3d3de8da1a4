/*
 * Records undo and redo steps in three forms: command objects, paired do and undo actions, or
 * coroutine pairs. Each can optionally run at once. It steps back or forward and can clear the
 * stack. Steps can be tagged with a group name, bracketed between BeginGroup and EndGroup, or
 * grouped through BeginGroupScope.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProj
{
    public interface IUndoManager {
        void AddCommand(ICommandUndoRedo cmd, bool execute = false);
        void AddCommand(Action @do, Action undo, bool execute = false, string group = "");
        void AddAsyncCommand(Func<IEnumerator> redo, Func<IEnumerator> undo, bool execute = false, string group = "");

        void AppendCommand(Action @do, Action undo, bool execute = false);
        void ClearStack();
        void TryUndo();
        void TryRedo();

        public GroupScope BeginGroupScope();
        void BeginGroup();
        void EndGroup();
    }
}
