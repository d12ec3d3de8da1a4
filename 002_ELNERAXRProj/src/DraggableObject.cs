/*
 * Makes a UI object draggable by adding pointer callbacks to a child EventTrigger and passing
 * drags on to the injected IDragAndDropService. It also shows a hover overlay and swaps cursors
 * through PointerManager for hover, press and drag. _isDragging ties the drag callbacks together,
 * and _isHovering lets a pointer release pick the right cursor.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
public class DraggableObject : MonoBehaviour
{
    public Image HoverImage;
    public Texture2D HoverCursor;
    public Texture2D DragCursor;

    [Inject]
    private IDragAndDropService _dragAndDropService;
    [Inject]
    private ILibraryIconService _libraryIconService;
    private EventTrigger _dragTrigger;
    private bool _isDragging;
    private bool _isHovering;
    
    /// <summary>
    /// Locks the hover state off.
    /// Use when the highlight functionality should override the highlight state.
    /// </summary>
    public bool LockHoverState { get; set; }

    private void Awake()
    {
        // The overlay is kept out of raycasts so it does not take pointer events from the object
        // beneath it.
        HoverImage.raycastTarget = false;
        // GetComponentInChildren also checks this object, so the EventTrigger can sit here or on a
        // child, but one must exist before Awake.
        _dragTrigger = GetComponentInChildren<EventTrigger>();
        RegisterAllEvents();
    }

    private void RegisterAllEvents()
    {
        void RegisterEvent(EventTriggerType type, Action<PointerEventData> callback)
        {
            var entry = new EventTrigger.Entry
            {
                eventID = type
            };
            // EventTrigger passes BaseEventData, so each listener casts it to PointerEventData
            // before calling the handler.
            entry.callback.AddListener((data) => { callback((PointerEventData) data); });
            _dragTrigger.triggers.Add(entry);
        }

        RegisterEvent(EventTriggerType.BeginDrag, OnBeginDrag);
        RegisterEvent(EventTriggerType.Drag, OnDrag);
        RegisterEvent(EventTriggerType.EndDrag, OnEndDrag);
        RegisterEvent(EventTriggerType.PointerEnter, OnPointerEnter);
        RegisterEvent(EventTriggerType.PointerExit, OnPointerExit);
        RegisterEvent(EventTriggerType.PointerDown, OnPointerDown);
        RegisterEvent(EventTriggerType.PointerUp, OnPointerUp);
    }

    private void StartDrag()
    {
        _isDragging = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        var transformToDrag = transform;
        var icon = _libraryIconService.ResolveIcon(transformToDrag);
        // The dragged transform and its library icon become the DragData. The immediate Drag call
        // places the preview and finds a drop target at the starting pointer position.
        _dragAndDropService.BeginDrag(new DragData(icon, transformToDrag));
        _dragAndDropService.Drag(eventData);
        
        StartDrag();
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Drag and EndDrag are passed on only after this object's OnBeginDrag has started a drag.
        if (!_isDragging)
        {
            return;
        }
        
        _dragAndDropService.Drag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!_isDragging)
        {
            return;
        }

        _isDragging = false;
        _dragAndDropService.EndDrag(eventData);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!PointerManager.CanUseCursor(this))
        {
            return;
        }

        _isHovering = true;
        
        if (!LockHoverState)
        {
            HoverImage.enabled = true;
        }
        
        // While a drag is running, the cursor set for the drag is left in place.
        if(!_isDragging)
        {
            PointerManager.UseCursor(this, HoverCursor);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!PointerManager.CanUseCursor(this))
        {
            return;
        }

        _isHovering = false;
        
        if (!LockHoverState)
        {
            HoverImage.enabled = false;
        }
        
        if(!_isDragging)
        {
            PointerManager.ReleaseCursor(this);
        }
    }
    
    public void OnPointerUp(PointerEventData eventData)
    {
        if (!PointerManager.CanUseCursor(this))
        {
            return;
        }
        
        // If the pointer left the object while pressed, the cursor is released instead of going
        // back to the hover cursor.
        if (!_isHovering)
        {
            PointerManager.ReleaseCursor(this);
            return;
        }
        
        PointerManager.UseCursor(this, HoverCursor);
    }
    
    public void OnPointerDown(PointerEventData eventData)
    {
        PointerManager.UseCursor(this, DragCursor);
    }
}
}
