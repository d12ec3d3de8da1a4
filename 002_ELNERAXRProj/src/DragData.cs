/*
 * Immutable payload for a drag: a list of transforms and an optional icon. The single-transform
 * constructors wrap the transform in a one-element array, and the icon-less ones leave the icon
 * null.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace ELNERA.XRProj
{
    public readonly struct DragData
    {
        /// <summary>
        /// Null when the payload is built through either icon-less constructor.
        /// </summary>
        [CanBeNull] public readonly Sprite icon;
        public readonly IReadOnlyList<Transform> transforms;

        public DragData(Sprite icon, IReadOnlyList<Transform> transforms)
        {
            this.icon = icon;
            this.transforms = transforms;
        }

        public DragData(IReadOnlyList<Transform> transforms)
        {
            this.icon = null;
            this.transforms = transforms;
        }

        public DragData(Sprite icon, Transform transform)
        {
            this.icon = icon;
            this.transforms = new[] { transform };
        }

        public DragData(Transform transform)
        {
            this.icon = null;
            this.transforms = new[] { transform };
        }
    }
}
