/*
 * Undo/redo command for one keyframe's transform data. Start snapshots the data before an edit and
 * End snapshots it after. Do writes back the after-state and Undo the before-state.
 */
using System;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class KeyframeCommand : ICommandUndoRedo
    {
        public string Group => "";
        public TransformFrame Key { get; }
        private TransformData Data => Key.Data;
        private TransformDataCopy _start;
        private TransformDataCopy _end;
        
        public KeyframeCommand(TransformFrame key)
        {
            Key = key;
        }

        public bool Compare(TransformFrame key) => Key == key;

        public void Start() => _start = new TransformDataCopy(Data);
        public void End() => _end = new TransformDataCopy(Data);
        public bool CheckGroup(string group) => group == Group;

        /// <summary>
        /// Until End has run, _end is the default struct, so Do would write false flags and zero
        /// vectors.
        /// </summary>
        public void Do() => _end.CopyTo(Data);

        public void Undo() => _start.CopyTo(Data);

        // Doesn't need to dispose any delegates.
        public void Dispose() { }
    }
}
