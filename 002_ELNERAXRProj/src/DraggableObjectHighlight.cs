/*
 * Highlights an object during a drag only when the IDropItemHandler on it or its parents can
 * accept the dragged transforms. It clears the highlight when any drag ends or the object is
 * disabled.
 */
using Zenject;
using UnityEngine;

namespace ELNERA.XRProj
{
public class DraggableObjectHighlight : Highlighter
{
    [Inject]
    private IDragAndDropService _dragAndDropService;
    
    private IDropItemHandler _dropItemHandler;
    
    protected override void Awake()
    {
        base.Awake();
        // A handler must be found here or on a parent, because TryHighlightOn uses it without a
        // check.
        _dropItemHandler = GetComponentInParent<IDropItemHandler>();
    }

    private void OnEnable()
    {
        _dragAndDropService.OnBeginDrag.AddListener(TryHighlightOn);
        _dragAndDropService.OnEndDrag.AddListener(HighlightOff);
    }

    private void OnDisable()
    {
        HighlightOff();
        _dragAndDropService.OnBeginDrag.RemoveListener(TryHighlightOn);
        _dragAndDropService.OnEndDrag.RemoveListener(HighlightOff);
    }

    private void TryHighlightOn(DragData arg0)
    {
        if (_dropItemHandler.CanDrop(arg0.transforms))
        {
            HighlightOn();
        }
    }
}
}
