/*
 * Base for pooled grid elements placed on a UI canvas. Setup moves the element to a local position
 * and stores the time value it represents, for subclasses to read.
 */
using UnityEngine;

namespace ELNERA.XRProj
{
    public class GridItem : MonoBehaviour
    {
        private RectTransform _uiTransform;
        private bool _rectCached;
        public RectTransform UITransform
        {
            get
            {
                // The flag, not a null check, limits GetComponent to the first access.
                if (!_rectCached)
                {
                    _uiTransform = GetComponent<RectTransform>();
                    _rectCached = true;
                }
                return _uiTransform;
            }
        }

        protected float Time { get; private set; }

        public virtual void Setup(Vector3 localPosition, float time)
        {
            UITransform.localPosition = localPosition;
            Time = time;
        }
    }
}
