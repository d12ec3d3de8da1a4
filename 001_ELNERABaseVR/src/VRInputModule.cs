using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// The input module that lets one VR pointer at a time drive the UI: a pointer takes it with
    /// Enable and gives it back with Disable. Each frame the pointer's ray is cast at the UI's
    /// graphics up to its click distance: a hit presses what it meets, moving on it drags (and
    /// moves a slider or scrollbar that takes the move), and the end of the hit releases it.
    /// </summary>
    public class VRInputModule : MonoBehaviour
    {
        /// <summary>Part of the pressed object's size that the hit must travel to make one move.</summary>
        private const float MoveStep = 0.1f;

        public static VRInputModule Instance { get; private set; }

        public IVRPointer Pointer { get; private set; }

        private PointerEventData _eventData;
        private GameObject _hit;
        private GameObject _pressed;
        private Vector3 _moveOrigin;

        private void Awake() => Instance = this;

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        public void Enable(IVRPointer pointer) => Pointer = pointer;

        public void Disable()
        {
            if (_hit != null) EndHit(false);
            Pointer = null;
        }

        private void Update()
        {
            if (Pointer == null) return;
            var origin = Pointer.RayOrigin;
            var target = Raycast(new Ray(origin.position, origin.forward), Pointer.ClickDistance, out var point, out var normal);
            if (target == null)
            {
                if (_hit != null) EndHit(true);
                return;
            }

            Pointer.OnHit(point, normal);
            if (_hit == null) _eventData = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            _eventData.pointerCurrentRaycast = new RaycastResult { gameObject = target, worldPosition = point, distance = Vector3.Distance(origin.position, point) };
            if (_hit == null) Press(target, point);
            else Drag(point);
            _hit = target;
        }

        /// <summary>The nearest raycast target of the active graphics hit within the distance, the deepest on a tie.</summary>
        private static GameObject Raycast(Ray ray, float maxDistance, out Vector3 point, out Vector3 normal)
        {
            GameObject nearest = null;
            var nearestDistance = maxDistance;
            var nearestDepth = -1;
            point = normal = Vector3.zero;
            foreach (var graphic in FindObjectsOfType<Graphic>())
            {
                if (!graphic.raycastTarget || !graphic.isActiveAndEnabled) continue;
                var rect = graphic.rectTransform;
                if (!new Plane(rect.forward, rect.position).Raycast(ray, out var distance) || distance > nearestDistance) continue;
                var hit = ray.GetPoint(distance);
                if (!rect.rect.Contains(rect.InverseTransformPoint(hit))) continue;
                var depth = 0;
                for (var t = rect.parent; t != null; t = t.parent) depth++;
                if (distance == nearestDistance && depth <= nearestDepth) continue;
                nearest = graphic.gameObject;
                nearestDistance = distance;
                nearestDepth = depth;
                point = hit;
                normal = -rect.forward;
            }

            return nearest;
        }

        private void Press(GameObject target, Vector3 point)
        {
            ExecuteEvents.ExecuteHierarchy(target, _eventData, ExecuteEvents.pointerEnterHandler);
            _pressed = ExecuteEvents.ExecuteHierarchy(target, _eventData, ExecuteEvents.pointerDownHandler)
                       ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target)
                       ?? ExecuteEvents.GetEventHandler<IDragHandler>(target)
                       ?? ExecuteEvents.GetEventHandler<IMoveHandler>(target);
            if (_pressed != null && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(_pressed, _eventData);
            _moveOrigin = point;
            Pointer.SendHapticsFeedback();
        }

        private void Drag(Vector3 point)
        {
            if (_pressed == null) return;
            var dragHandler = ExecuteEvents.GetEventHandler<IDragHandler>(_pressed);
            if (dragHandler != null)
            {
                if (!_eventData.dragging) ExecuteEvents.Execute(dragHandler, _eventData, ExecuteEvents.beginDragHandler);
                _eventData.dragging = true;
                ExecuteEvents.Execute(dragHandler, _eventData, ExecuteEvents.dragHandler);
            }

            // The hit's travel on the pressed object, in its own units, becomes moves along its axes.
            if (!(_pressed.transform is RectTransform rect) || !_pressed.TryGetComponent<ICustomMove>(out var customMove)) return;
            var moved = (Vector2)(rect.InverseTransformPoint(point) - rect.InverseTransformPoint(_moveOrigin));
            var size = rect.rect.size * MoveStep;
            var horizontal = Mathf.Abs(moved.x) / size.x >= Mathf.Abs(moved.y) / size.y;
            if (horizontal ? Mathf.Abs(moved.x) < size.x : Mathf.Abs(moved.y) < size.y) return;
            var move = new AxisEventData(EventSystem.current)
            {
                moveVector = horizontal ? new Vector2(Mathf.Sign(moved.x), 0) : new Vector2(0, Mathf.Sign(moved.y)),
                moveDir = horizontal ? (moved.x > 0 ? MoveDirection.Right : MoveDirection.Left) : (moved.y > 0 ? MoveDirection.Up : MoveDirection.Down),
            };
            _moveOrigin = point;
            if (customMove.Move(move)) ExecuteEvents.Execute(_pressed, move, ExecuteEvents.moveHandler);
        }

        /// <summary>Releases what was pressed, clicking it when the hit ended on it, and tells the pointer.</summary>
        private void EndHit(bool click)
        {
            if (_pressed != null)
            {
                ExecuteEvents.Execute(_pressed, _eventData, ExecuteEvents.pointerUpHandler);
                if (click && ExecuteEvents.GetEventHandler<IPointerClickHandler>(_hit) == _pressed)
                    ExecuteEvents.Execute(_pressed, _eventData, ExecuteEvents.pointerClickHandler);
                if (_eventData.dragging)
                    ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IDragHandler>(_pressed), _eventData, ExecuteEvents.endDragHandler);
            }

            ExecuteEvents.ExecuteHierarchy(_hit, _eventData, ExecuteEvents.pointerExitHandler);
            _eventData.dragging = false;
            _hit = _pressed = null;
            Pointer.OnStopHit();
        }
    }
}
