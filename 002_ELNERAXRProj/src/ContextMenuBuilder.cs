using System;
using System.Collections.Generic;
using System.Linq;
using Battlehub.UIControls.MenuControl;
using ELNERA.Localization;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Fills the Battlehub menu on the same object with the options that AddOptions adds. A static
    /// menu is built once at Start; a dynamic one is built again each time it opens, so its options
    /// can follow the current selection.
    /// </summary>
    [RequireComponent(typeof(Menu))]
    public abstract class ContextMenuBuilder : MonoBehaviour
    {
        [SerializeField] private bool _dynamic;

        private readonly List<MenuItemInfo> _items = new List<MenuItemInfo>();

        public virtual bool Dynamic => _dynamic;

        public Menu Target { get; private set; }

        protected virtual void Awake()
        {
            Target = GetComponent<Menu>();
            Target.Opening += (_, _) =>
            {
                if (!Dynamic) return;
                AddOptions();
                Build();
            };
        }

        protected virtual void Start()
        {
            if (Dynamic) return;
            AddOptions();
            Build();
        }

        public abstract void AddOptions();

        /// <summary>
        /// Adds an entry by path ("Create/Folder" is the entry Folder under Create). The text shows
        /// each part of the path as the term Text.Context.&lt;part&gt; unless localize is false; without
        /// a validation the entry is always enabled.
        /// </summary>
        public void AddOption(string path, Action action, Func<bool> validate = null, bool localize = true)
        {
            var item = new MenuItemInfo
            {
                Path = path,
                Command = path,
                Text = localize
                    ? string.Join("/", path.Split('/').Select(part => $"{{Text.Context.{part}}}".GetLocalizedText()))
                    : path,
                Action = new MenuItemEvent(),
                Validate = new MenuItemValidationEvent()
            };
            item.Action.AddListener(_ => action());
            if (validate != null)
                item.Validate.AddListener(args => args.IsValid = validate());
            InnerAdd(item);
        }

        protected void InnerAdd(MenuItemInfo item) => _items.Add(item);

        /// <summary>
        /// Gives the menu the entries added since the last build, in the order they were added.
        /// </summary>
        public void Build()
        {
            Target.Items = _items.ToArray();
            _items.Clear();
        }
    }
}
