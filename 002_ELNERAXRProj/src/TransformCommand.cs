/*
 * Undo/redo command for one Transform's local position, rotation and scale. The start state is
 * captured at construction and the end state at EndEdition; Do reapplies the end state and Undo
 * restores the start. Callers create it before editing, call EndEdition afterwards, and register
 * it only if that returns true.
 */
using System;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class TransformCommand : ICommandUndoRedo, IDisposable
    {
        private readonly Transform _target;
        private          Vector3   _fromPos, _toPos;
        private          Vector3   _fromScale, _toScale;
        private          Quaternion _fromRot, _toRot;

        /// <summary>
        /// Every instance reports the empty group, so CheckGroup matches only "".
        /// </summary>
        public string Group => "";

        public TransformCommand(Transform target)
        {
            _target = target;
            BeginEdition();
        }

        private void BeginEdition()
        {
            _fromPos = _target.localPosition;
            _fromRot = _target.localRotation;
            _fromScale = _target.localScale;
        }

        public bool EndEdition()
        {
            _toPos = _target.localPosition;
            _toRot = _target.localRotation;
            _toScale = _target.localScale;
            // Returns true if any of position, rotation or scale differs beyond AlmostEquals'
            // tolerance; an unchanged transform gives false.
            return !_toPos.AlmostEquals(_fromPos) ||
                   !_toRot.AlmostEquals(_fromRot) ||
                   !_toScale.AlmostEquals(_fromScale);
        }

        public bool CheckGroup(string group)
        {
            return group == Group;
        }

        public void Do()
        {
            // Relies on EndEdition having run; until then the end fields hold their defaults.
            Force(_toPos, _toRot, _toScale);
        }

        public void Undo()
        {
            Force(_fromPos, _fromRot, _fromScale);
        }

        /// <summary>
        /// Virtual, so subclasses can change how a state is applied to the target.
        /// </summary>
        protected virtual void Force(Vector3 pos, Quaternion rot, Vector3 scale)
        {
            _target.localPosition = pos;
            _target.localRotation = rot;
            _target.localScale = scale;
        }

        /// <summary>
        /// Holds nothing to release.
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}
