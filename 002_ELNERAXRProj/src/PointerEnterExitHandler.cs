/*
 * Marks pointer and drag events that reach this object as used by calling Use on each. Only enter
 * and exit come from the declared interfaces; the other methods do the same when called directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ELNERA.XRProj
{
    public class PointerEnterExitHandler : MonoBehaviour
        , IPointerEnterHandler
        , IPointerExitHandler
    {

        public void OnBeginDrag(PointerEventData eventData) => Clear(eventData);

        public void OnEndDrag(PointerEventData eventData) => Clear(eventData);
        public void OnDrag(PointerEventData eventData) => Clear(eventData);

        public void OnPointerEnter(PointerEventData eventData) => Clear(eventData);

        public void OnPointerExit(PointerEventData eventData) => Clear(eventData);

        public void OnPointerUp(PointerEventData eventData) => Clear(eventData);

        public void OnPointerDown(PointerEventData eventData) => Clear(eventData);

        /// <summary>
        /// Use sets the event data's used flag, which other handlers can check.
        /// </summary>
        private void Clear(PointerEventData eventData) => eventData.Use();
    }
}
