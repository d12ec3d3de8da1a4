using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// The render pass that outlines the selected objects: it keeps the renderers to outline. The
    /// pass itself draws nothing here (there is no renderer).
    /// </summary>
    public static class OutlineRenderFeature
    {
        private static readonly HashSet<Renderer> _renderers = new HashSet<Renderer>();

        public static IReadOnlyCollection<Renderer> Renderers
        {
            get
            {
                // Destroyed renderers leave the outline with their objects.
                _renderers.RemoveWhere(renderer => renderer == null);
                return _renderers;
            }
        }

        public static void AddRenderer(Renderer renderer)
        {
            if (renderer != null) _renderers.Add(renderer);
        }

        public static void RemoveRenderer(Renderer renderer)
        {
            _renderers.Remove(renderer);
        }
    }
}
