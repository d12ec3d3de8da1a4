/*
 * Describes one context menu entry: the Id used to build its localization key, an optional icon,
 * the click callback and an optional enable check.
 */
using System;
using UnityEngine;

namespace ELNERA.XRPlatform
{
    [Serializable]
    public struct ContextMenuItem
    {
        public string Id;
        public Sprite Icon;
        public Action Callback;
        public Func<bool> ValidateFunction;

        /// <summary>
        /// The shorter constructors pass null for the missing icon or validator; a null validator
        /// leaves the entry enabled.
        /// </summary>
        public ContextMenuItem(string id, Action callback)
            : this(id, null, callback, null)
        {
        }

        public ContextMenuItem(string id, Action callback, Func<bool> validate)
            : this(id, null, callback, validate)
        {
        }

        public ContextMenuItem(string id, Sprite icon, Action callback)
            : this(id, icon, callback, null)
        {
        }

        public ContextMenuItem(string id, Sprite icon, Action callback, Func<bool> validate)
        {
            Id = id;
            Icon = icon;
            Callback = callback;
            ValidateFunction = validate;
        }
    }
}
