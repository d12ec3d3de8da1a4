using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// An area where dragged scene objects can be dropped: it says whether it takes them, follows
    /// the hover and receives the drop at a screen position.
    /// </summary>
    public interface IDropItemHandler
    {
        /// <summary>
        /// Whether the dragged item's picture is hidden while it hovers over this area.
        /// </summary>
        bool HideDraggedItemOnHover { get; }

        bool CanDrop(IReadOnlyList<Transform> draggableObjects);
        void OnDrop(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects);
        void OnBeginHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects);
        void OnHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects);
        void OnEndHover(IReadOnlyList<Transform> draggableObjects);
    }
}
