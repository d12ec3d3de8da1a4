using System;
using ELNERA.XRProj;
using UnityEngine;
using UnityEngine.UI;
using static ELNERA.Host.LicenseScene;

namespace ELNERA.Host
{
    /// <summary>
    /// The editor's split panel, as the scene holds it once the panel has laid out its children:
    /// the hierarchy above the layers in a vertical ResizablePanel of the views, 300 by 600, each
    /// in a container with its share and minimum, and the separator handle between them that
    /// drags the boundary.
    /// </summary>
    public static class SplitPanels
    {
        private const float Width = 300, Height = 600, MinSize = 100;

        public static void Build(Transform views)
        {
            var panel = Node("SidePanel", views, typeof(ResizablePanel)).GetComponent<ResizablePanel>();
            ((RectTransform)panel.transform).sizeDelta = new Vector2(Width, Height);
            panel.Direction = Direction.Vertical;
            var share = (Height - panel.HandleWidth) / 2;
            var top = Container("Top", panel, views.Find("Hierarchy"), Height / 2, share);
            var handle = Node("Separator", panel.transform, typeof(LayoutElement), typeof(SeparatorHandle)).GetComponent<SeparatorHandle>();
            handle.transform.localPosition = new Vector3(-Width / 2, Height / 2 - share);
            var bottom = Container("Bottom", panel, views.Find("Layers"), Height / 2 - share - panel.HandleWidth, share);

            panel.Containers = new[] { top, bottom };
            handle.Panel = panel;
            handle.Element1 = top;
            handle.Element2 = bottom;
            handle.Width = panel.HandleWidth;
            panel.Handles.Add(handle);
        }

        /// <summary>A container whose top left corner is at y in the panel, holding a view.</summary>
        private static ResizableContainer Container(string name, ResizablePanel panel, Transform view, float y, float size)
        {
            var container = Node(name, panel.transform, typeof(ResizableContainer)).GetComponent<ResizableContainer>();
            container.Transform.sizeDelta = new Vector2(Width, size);
            container.transform.localPosition = new Vector3(-Width / 2, y);
            container.PreferedSize = size;
            container.MinSize = MinSize;
            view.SetParent(container.transform, false);
            return container;
        }
    }
}
