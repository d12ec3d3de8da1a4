/*
 * Event payloads for pointer actions on a frame item, published through the event system and
 * distinguished by type, as in AddListener<OnFrameDrag>. Each carries the raw pointer data and the
 * frame item it concerns.
 */
using UnityEngine.EventSystems;
using ELNERA.XRPlatform;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Common base. Its protected setters leave both values to the subclass constructors, each of
    /// which sets them.
    /// </summary>
    public class OnFrameEvent : IEvent
    {
        public PointerEventData Data
        {
            get;
            protected set;
        }
        
        public UIFrameItem FrameItem
        {
            get;
            protected set;
        }
    }

    public class OnFrameClickDown : OnFrameEvent
    {
        public OnFrameClickDown(PointerEventData data, UIFrameItem frameItem)
        {
            Data = data;
            FrameItem = frameItem;
        }
    }
    
    public class OnFrameClickUp : OnFrameEvent
    {
        public OnFrameClickUp(PointerEventData data, UIFrameItem frameItem)
        {
            Data = data;
            FrameItem = frameItem;
        }
    }

    /// <summary>
    /// FrameDrag starts a drag on this event, and FrameSelection cancels its pending click
    /// selection.
    /// </summary>
    public class OnFrameBeginDrag : OnFrameEvent
    {
        public OnFrameBeginDrag(PointerEventData data, UIFrameItem frameItem)
        {
            Data = data;
            FrameItem = frameItem;
        }
    }

    public class OnFrameDrag : OnFrameEvent
    {
        public OnFrameDrag(PointerEventData data, UIFrameItem frameItem)
        {
            Data = data;
            FrameItem = frameItem;
        }
    }

    public class OnFrameEndDrag : OnFrameEvent
    {
        public OnFrameEndDrag(PointerEventData data, UIFrameItem frameItem)
        {
            Data = data;
            FrameItem = frameItem;
        }
    }
}
