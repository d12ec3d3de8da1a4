/*
 * Shows an icon that follows the pointer during a drag and passes the drag to the drop handler
 * under the pointer. BeginDrag stores the data and sets the icon, Drag moves it and tracks hover
 * changes, and EndDrag or CancelDrag finish the drag. The current handler stays in _dropHandler
 * between calls, and UpdateDropHandler swaps it.
 */
using ELNERA.BaseUnity;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
public class DragAndDropService : MonoBehaviour, IDragAndDropService
{
    [SerializeField]
    private Image Image;
    [SerializeField]
    private Color DefaultColor = Color.white;
    [SerializeField]
    private Color HoverColor = new Color(0.3529f, 0.3529f, 0.8235f);
    [SerializeField]
    private Texture2D DragCursorTexture;
    
    [Inject]
    private IHierarchyIconService _iconService;
    private RectTransform _rect;
    private RectTransform _parent;
    
    /// <summary>
    /// Set by BeginDrag; its transforms are passed to every handler callback.
    /// </summary>
    private DragData _draggable;
    private IDropItemHandler _dropHandler;
    /// <summary>
    /// Only BeginDrag clears this, so after a cancel the rest of that gesture's Drag and EndDrag
    /// calls are ignored.
    /// </summary>
    private bool _cancelDrag;
    
    public UnityEvent<DragData> OnBeginDrag { get; } = new GenericEvent<DragData>();
    public UnityEvent OnEndDrag { get; } = new UnityEvent();
    public UnityEvent OnCancelDrag { get; } = new UnityEvent();

    private void Awake()
    {
        SetVisible(false);
        _rect = GetComponent<RectTransform>();
        // Drag turns pointer positions into this parent's local space.
        _parent = (RectTransform) _rect.parent;
    }

    public void BeginDrag(DragData dragData)
    {
        _cancelDrag = false;
        _dropHandler = null;
        _draggable = dragData;
        Image.color = DefaultColor;
        Image.sprite = dragData.icon;
        Image.enabled = Image.sprite != null;
        transform.SetAsLastSibling();
        
        // The cursor is changed only when PointerManager lets this owner use it; EndDragEvent
        // resets it.
        if (PointerManager.CanUse(this))
        {
            PointerManager.Use(this, DragCursorTexture);
        }
        
        OnBeginDrag.Invoke(dragData);
    }

    public void Drag(PointerEventData eventData)
    {
        if (_cancelDrag)
        {
            return;
        }

        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            _parent, eventData.position, eventData.enterEventCamera, out Vector2 position);
        _rect.localPosition = position;
        // Hover goes to the handler found on the previous call, before UpdateDropHandler may
        // replace it.
        _dropHandler?.OnHover(eventData.position, _draggable.transforms);

        UpdateDropHandler(eventData);
    }

    public void EndDrag(PointerEventData eventData)
    {
        // This runs before the cancel check, so hiding, the cursor reset and OnEndDrag also happen
        // on the first EndDrag after a cancel.
        EndDragEvent();

        if (_cancelDrag)
        {
            return;
        }
        
        UpdateDropHandler(eventData);

        // Refreshing first sends the drop to the handler under the final pointer position, and
        // only if that handler accepts the items.
        _dropHandler?.OnDrop(eventData.position, _draggable.transforms);
    }

    public void CancelDrag()
    {
        EndDragEvent();
        _dropHandler = null;
        OnCancelDrag?.Invoke();
        // This is set after EndDragEvent, which still sees the old handler and ends its hover.
        _cancelDrag = true;
    }

    private void EndDragEvent()
    {
        SetVisible(false);
        PointerManager.Reset();
        _dropHandler?.OnEndHover(_draggable.transforms);
        OnEndDrag.Invoke();
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            CancelDrag();
        }
    }

    private void UpdateDropHandler(PointerEventData eventData)
    {
        IDropItemHandler newDropArea = GetDropHandler(eventData, _draggable);

        // Same hover as before, simply return early
        if (newDropArea == _dropHandler)
        {
            return;
        }

        _dropHandler?.OnEndHover(_draggable.transforms);
        newDropArea?.OnBeginHover(eventData.position, _draggable.transforms);

        // Leaving a handler restores visibility and the default colour. Entering one then hides or
        // tints the icon, so a direct move between handlers ends in the new handler's state.
        if (_dropHandler != null)
        {
            SetVisible(true);
            OnExitDropArea(_dropHandler);
        }

        if (newDropArea != null)
        {
            if (newDropArea.HideDraggedItemOnHover)
            {
                SetVisible(false);
            }
            else
            {
                OnEnterDropArea(newDropArea);
            }
        }

        _dropHandler = newDropArea;
    }

    private void SetVisible(bool visible)
    {
        // With no sprite, the image stays off even when visible is true.
        Image.enabled = visible && Image.sprite != null;
    }

    private void OnEnterDropArea(IDropItemHandler dropArea)
    {
        Image.color = HoverColor;
    }

    private void OnExitDropArea(IDropItemHandler dropArea)
    {
        Image.color = DefaultColor;
    }

    [CanBeNull, Pure]
    private IDropItemHandler GetDropHandler(PointerEventData eventData, DragData draggables)
    {
        var raycast = eventData.pointerCurrentRaycast;

        // Returns null when there is no valid hit, when the hit object has no IDropItemHandler, or
        // when CanDrop rejects the transforms.
        if (!raycast.isValid || !raycast.gameObject.TryGetComponent(out IDropItemHandler handler) ||
            !handler.CanDrop(draggables.transforms))
        {
            return null;
        }

        return handler;
    }
}
}
