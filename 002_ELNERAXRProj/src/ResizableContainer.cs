/*
 * Holds the preferred and minimum size of one child of a ResizablePanel and mirrors them onto its
 * LayoutElement along the panel's axis. The pivot is forced to the top-left corner, which lets
 * ResizablePanel read a pointer's local position as the container's width (x) or its negated
 * height (y).
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(LayoutElement))]
    public class ResizableContainer : MonoBehaviour
    {
        public float PreferedSize = 500;
        public float MinSize = 500;

        private LayoutElement _element;
        private RectTransform _transform;

        private void Awake()
        {
            Transform.pivot = new Vector2(0, 1);
        }

        /// <summary>
        /// Lazily cached; RequireComponent makes sure the LayoutElement exists.
        /// </summary>
        public LayoutElement Element
        {
            get
            {
                if (_element == null)
                {
                    _element = GetComponent<LayoutElement>();
                }

                return _element;
            }
        }

        public RectTransform Transform
        {
            get
            {
                if (_transform == null)
                {
                    _transform = (RectTransform) transform;
                }

                return _transform;
            }
        }

        /// <summary>
        /// Runs when values change in the editor. The parent must carry a ResizablePanel, whose
        /// Direction selects whether width or height limits are written.
        /// </summary>
        private void OnValidate()
        {
            var parent = transform.parent;
            
            if (parent == null)
            {
                return;
            }
            
            var direction = transform.parent.GetComponent<ResizablePanel>().Direction;
            if (direction == Direction.Horizontal)
            {
                Element.minWidth = MinSize;
                Element.preferredWidth = PreferedSize;
            }
            else
            {
                Element.minHeight = MinSize;
                Element.preferredHeight = PreferedSize;
            }
        }
    }
}
