/*
 * Lets a UI panel be dragged by the pointer while keeping it fully inside its parent rectangle.
 * Start caches sizes and pins anchors and pivot to the top-left. A pointer down arms dragging,
 * begin-drag records the start point, each drag moves the panel by the pointer's delta, and
 * end-drag disarms it.
 */
using ELNERA.XRProj;
using UnityEngine;
using UnityEngine.EventSystems;

public class DraggablePanel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
{
    private RectTransform _parent;
    private RectTransform _transform;
    private bool _pointerDown = false;

    private Vector2 _max;
    private Camera _canvasCamera;
    private Vector2 _parentSize;

    void Start()
    {
        _transform = (RectTransform)transform;
        _parent = (RectTransform)_transform.parent;
        _canvasCamera = GetComponentInParent<Canvas>().worldCamera;

        var panelSize = _transform.rect.size;
        _parentSize = _parent.rect.size;
        // Clamp limits for the panel's travel. For example, a parent of 800x600 and a panel of
        // 200x100 give (600,500).
        _max = _parentSize - panelSize;

        var pivot = new Vector2(0f, 1f);
        // With a top-left anchor and pivot, anchoredPosition is the panel's top-left offset from
        // the parent's top-left, so y is zero or negative going down.
        _transform.anchorMin = _transform.anchorMax = _transform.pivot = pivot;
    }

    private Vector2 _lastPoint;

    public void OnBeginDrag(PointerEventData eventData)
    {
        _lastPoint = GetLocalPoint(eventData);
    }

    private Vector2 GetLocalPoint(PointerEventData eventData)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_parent, eventData.position, _canvasCamera, out Vector2 localPointerPosition);
        return localPointerPosition;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Drag events are ignored unless a pointer down on this panel armed dragging.
        if (!_pointerDown) return;

        var point = GetLocalPoint(eventData);
        // The delta is taken in parent-local space, so the panel moves in the same units as its
        // anchoredPosition.
        var delta = point - _lastPoint;
        _lastPoint = point;

        var anchoredPosition = _transform.anchoredPosition + delta;
        anchoredPosition.x = Mathf.Clamp(anchoredPosition.x, 0f, _max.x);
        // y runs from -_max.y to 0 because moving lower gives a more negative y.
        anchoredPosition.y = Mathf.Clamp(anchoredPosition.y, -_max.y, 0f);

        _transform.anchoredPosition = anchoredPosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _pointerDown = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _pointerDown = true;
    }
}
