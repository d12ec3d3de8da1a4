/*
 * Passes drag-and-drop hover and drop calls on to an IDropItemHandler that sits on another
 * GameObject, Target. Awake looks up the handler once and disables this component if Target is
 * unset or has no such handler. In that case every forwarded method does nothing, and CanDrop
 * returns false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class DropItemHandlerProxy : MonoBehaviour, IDropItemHandler
    {
        public GameObject Target;

        private IDropItemHandler _dropItemHandler;
        public bool HideDraggedItemOnHover => _dropItemHandler.HideDraggedItemOnHover;

        private void Awake()
        {
            if (Target == null)
            {
                Debug.LogError("DropItemHandlerProxy.Target was not set/is null");
                enabled = false;
                return;
            }

            // TryGetComponent looks for the interface only on Target itself, not on its children.
            if (!Target.TryGetComponent<IDropItemHandler>(out _dropItemHandler))
            {
                Debug.LogError("Component IDropItemHandler not found on proxy target", gameObject);
                enabled = false;
            }
        }

        public bool CanDrop(IReadOnlyList<Transform> draggableObjects)
        {
            // Disabling the component in Awake does not stop direct calls, so each forward uses
            // `?.`, and CanDrop reports false when no handler was found.
            return _dropItemHandler?.CanDrop(draggableObjects) ?? false;
        }

        public void OnDrop(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects)
        {
            _dropItemHandler?.OnDrop(screenPos, draggableObjects);
        }

        public void OnBeginHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects)
        {
            _dropItemHandler?.OnBeginHover(screenPos, draggableObjects);
        }

        public void OnHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects)
        {
            _dropItemHandler?.OnHover(screenPos, draggableObjects);
        }

        public void OnEndHover(IReadOnlyList<Transform> draggableObjects)
        {
            _dropItemHandler?.OnEndHover(draggableObjects);
        }
    }
}
