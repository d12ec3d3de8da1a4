/*
 * Lays out ResizableContainer children side by side along one axis, with SeparatorHandle objects
 * between them. Once the rect has a real size, preferred sizes are shared out in proportion to
 * each container's PreferedSize, and on later resizes they are rescaled in proportion to their
 * current values. A drag on a handle calls SeparatorMove, which converts the pointer into the
 * first container's space and splits the pair's combined size between the two.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class ResizablePanel : MonoBehaviour
    {
        public float HandleWidth = 8;
        public Direction Direction;
        public ResizableContainer[] Containers;
        public List<SeparatorHandle> Handles = new List<SeparatorHandle>();
        public SeparatorHandle SeparatorPrefab;

        private RectTransform _transform;
        private bool _init;

        public Vector2 Size => _transform.rect.size;

        /// <summary>
        /// A coroutine that waits frame by frame until layout has given the rect a non-zero size.
        /// It then sets minimums and distributes the space left after the handles. For example, a
        /// width of 1000 with one 8-unit handle leaves 992; containers preferring 500 and 300 get
        /// 992·500/800 = 620 and 372.
        /// </summary>
        private IEnumerator Start()
        {
            _transform = (RectTransform) transform;

            while (Mathf.Abs(Size.x) < 0.01f || Mathf.Abs(Size.y) < 0.01f)
            {
                yield return null;
            }

            var size = Size;
            var totalSize = 0f;
            foreach (var panel in Containers)
            {
                if (Direction == Direction.Horizontal)
                {
                    panel.Element.minWidth = panel.MinSize;
                }
                else
                {
                    panel.Element.minHeight = panel.MinSize;
                }

                totalSize += panel.PreferedSize;
            }

            var handleSize = HandleWidth * Handles.Count;
            size -= Vector2.one * handleSize;

            foreach (var panel in Containers)
            {
                if (Direction == Direction.Horizontal)
                {
                    panel.Element.preferredWidth = size.x * panel.PreferedSize / totalSize;
                }
                else
                {
                    panel.Element.preferredHeight = size.y * panel.PreferedSize / totalSize;
                }
            }

            // Resize handling is disabled until this point, so it never divides by sizes that have
            // not been set up.
            _init = true;
        }

        /// <summary>
        /// Keeps proportions on resize. Direction is used as a Vector2 component index, so its
        /// value must be 0 or 1. Continuing the example above, widening to 1208 leaves 1200, so 620
        /// becomes 620/992·1200 = 750 and 372 becomes 450.
        /// </summary>
        private void OnRectTransformDimensionsChange()
        {
            if (!_init)
            {
                return;
            }
            
            var dir = (int) Direction;
            var handleSize = Handles.Count * HandleWidth;
            var size = _transform.rect.size;
            // The handle total is subtracted from both axes, although only the axis picked by dir
            // is used below.
            size -= Vector2.one * handleSize;

            var total = Vector2.zero;
            foreach (var panel in Containers)
            {
                var layout = panel.Element;
                var prefered = new Vector2(layout.preferredWidth, layout.preferredHeight);
                total += prefered;
            }

            foreach (var panel in Containers)
            {
                var layout = panel.Element;
                var prefered = new Vector2(layout.preferredWidth, layout.preferredHeight);

                var horizPerc = prefered[dir] / total[dir];

                if (Direction == Direction.Horizontal)
                {
                    layout.preferredWidth = horizPerc * size[dir];
                }
                else
                {
                    layout.preferredHeight = horizPerc * size[dir];
                }

                LayoutRebuilder.MarkLayoutForRebuild(panel.Transform);
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(_transform);
        }

        private void UpdateFromChildren()
        {
            Containers = new ResizableContainer[transform.childCount];

            for (var i = 0; i < transform.childCount; i++)
            {
                var comp = transform.GetChild(i).gameObject.GetOrCreateComponent<ResizableContainer>();
                Containers[i] = comp;
            }

            Validate();
        }

        /// <summary>
        /// elementsSize is the pair's combined size, captured by the handle on pointer down, so the
        /// two containers share a fixed total while dragging.
        /// </summary>
        public void SeparatorMove(PointerEventData data, Vector2 elementsSize, ResizableContainer element1, ResizableContainer element2)
        {
            var vertex = data.position;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(element1.Transform, vertex,
                data.enterEventCamera, out vertex);
            MovePanel(vertex, elementsSize, element1.Element, element2.Element);
        }

        /// <summary>
        /// With the top-left pivot, local x is the distance from element1's left edge and -y its
        /// distance from the top. For example, size.x 800, HandleWidth 8 and pointer x 300 give
        /// width 296 and width2 800−296−4 = 500. Element1 is clamped up to its minimum, and if
        /// element2 would drop below its minimum, element1 is reduced by the shortfall.
        /// </summary>
        private void MovePanel(Vector2 pos, Vector2 size, LayoutElement element1, LayoutElement element2)
        {
            var halfSeparator = HandleWidth / 2f;
            if (Direction == Direction.Horizontal)
            {
                var width = pos.x - halfSeparator;

                if (width < element1.minWidth)
                {
                    width = element1.minWidth;
                }
                
                var width2 = size.x - width - halfSeparator;

                if (width2 < element2.minWidth)
                {
                    width -= element2.minWidth - width2;
                }
                
                element1.preferredWidth = width;
                element2.preferredWidth = width2;
            }
            else if (Direction == Direction.Vertical)
            {
                var height = -pos.y - halfSeparator;

                if (height < element1.minHeight)
                {
                    height = element1.minHeight;
                }
                
                var height2 = size.y - height - halfSeparator;

                if (height2 < element2.minHeight)
                {
                    height -= element2.minHeight - height2;
                }
                
                element1.preferredHeight = height;
                element2.preferredHeight = height2;
            }
        }

        private void Validate()
        {
            while (Handles.Count < Containers.Length - 1)
            {
                var comp = Instantiate(SeparatorPrefab.gameObject, transform, false).GetComponent<SeparatorHandle>();
                Handles.Add(comp);
                comp.Panel = this;
            }

            while (Handles.Count > Containers.Length - 1 && Handles.Count > 0)
            {
                var comp = Handles[0];
                Handles.RemoveAt(0);
                DestroyImmediate(comp.gameObject);
            }

            for (var i = 0; i < Handles.Count; i++)
            {
                Handles[i].SetSiblingIndex(1 + i * 2);
                Handles[i].Element1 = Containers[i];
                Handles[i].Element2 = Containers[i + 1];
                Handles[i].Width = HandleWidth;
            }

            foreach (var panel in Containers)
            {
                if (panel.Element)
                {
                    panel.Element.preferredWidth = panel.PreferedSize;
                    panel.Element.preferredHeight = panel.PreferedSize;
                }
            }
        }
    }
}
