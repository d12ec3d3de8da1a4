using ELNERA.XRPlatform;
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProj.Events
{
    /// <summary>
    /// Raised when the selected scene objects change.
    /// </summary>
    public struct TransformSelectionChanged : IEvent
    {
        public IReadOnlyList<Transform> Items { get; }

        public TransformSelectionChanged(IReadOnlyList<Transform> items)
        {
            Items = items;
        }
    }
}
