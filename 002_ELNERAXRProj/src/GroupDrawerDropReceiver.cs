/*
 * Base for components that accept drag-and-drop onto a track drawer: the hover callbacks do
 * nothing by default, and subclasses decide what is accepted and what happens through CanDrop and
 * OnDrop. Target forwards to the sibling TrackViewDrawer that Awake looks up.
 */
using System.Collections.Generic;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(TrackViewDrawer))]
    public abstract class GroupDrawerDropReceiver : MonoBehaviour, IDropItemHandler
    {
        /// <summary>
        /// Valid only after Awake has cached the drawer; before that the field is null and reading
        /// Target throws a null reference exception.
        /// </summary>
        public TimelineNode Target => _trackGroupDrawer.Target;
        
        public virtual void OnBeginHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects)
        {
        }

        public virtual void OnHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects)
        {
        }

        public virtual void OnEndHover(IReadOnlyList<Transform> draggableObjects)
        {
        }

        public bool HideDraggedItemOnHover { get; } = true;
        
        private TrackViewDrawer _trackGroupDrawer;
        
        public abstract bool CanDrop(IReadOnlyList<Transform> draggableObjects);

        public abstract void OnDrop(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects);

        protected virtual void Awake()
        {
            _trackGroupDrawer = GetComponent<TrackViewDrawer>();
        }
    }
}
