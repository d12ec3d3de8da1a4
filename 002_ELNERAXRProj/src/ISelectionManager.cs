/*
 * Tracks the selected Transforms, which can be enumerated and indexed, and reports changes through
 * OnSelectionChanged along with the current list. Modify wraps a batch of changes in a single
 * action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JetBrains.Annotations;

namespace ELNERA.XRProj
{
    public interface ISelectionManager : IEnumerable<Transform>
    {
        event Action<IReadOnlyList<Transform>> OnSelectionChanged;

        /// <summary>
        /// Marked never null, so an empty selection is an empty list rather than null.
        /// </summary>
        [NotNull]
        public IReadOnlyList<Transform> Selected { get; }
        public int Count { get; }
        public Transform this[int i] { get; }

        void Modify(Action modAction);

        void Add(Transform selectable);
        void Add(IEnumerable<Transform> objects);
        void SingleSelect(Transform selectable);
        bool Contains(Transform selectable);
        void Remove(Transform selectable);
        void Clear();
    }
}
