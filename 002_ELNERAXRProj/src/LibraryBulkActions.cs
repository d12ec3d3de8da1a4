/*
 * Registry of context-menu actions keyed by item type. Actions are added, usually through a
 * BulkActionsBuilder that fixes how the current items are fetched. Each is stored type-erased as
 * object-array delegates. GetMenuOptions later looks up the runtime type, fetches the items once
 * per action, and adds a menu entry whose execute and enabled callbacks receive that captured
 * array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using ELNERA.XRPlatform;

namespace ELNERA.XRProj
{
    public class LibraryBulkActions
    {
        public void GetMenuOptions(Type type, ContextMenuPanel menu)
        {
            // Lookup is by exact type, so actions registered for a base type are not found for a
            // derived one.
            if (!_map.TryGetValue(type, out var actions))
                return;

            foreach (var data in actions)
            {
                // Items are fetched when the menu is built, not when an entry is clicked, so a
                // click acts on the items as they were at that moment.
                var items = data.GetItems();
                menu.AddNewItem(data.Id, data.Icon, () => data.Execute?.Invoke(items), () => data.CanExecute?.Invoke(items) ?? true);
            }
        }

        public void Add<T>(string id, Sprite icon, Action<T[]> execute, Func<T[], bool> canExecute,
            Func<T[]> getItems)
        {
            // A null canExecute stays null, and the menu then treats the entry as always enabled.
            var data = new InternalData
            {
                Id = id, Icon = icon, Execute = objects => execute(objects.Cast<T>().ToArray()),
                CanExecute = canExecute == null ? null : new Func<object[], bool>(objects => canExecute(objects.Cast<T>().ToArray())),
                GetItems = () => getItems().Cast<object>().ToArray()
            };

            Internal_Add<T>(data);
        }

        private void Internal_Add<T>(InternalData data)
        {
            var type = typeof(T);

            if (_map.TryGetValue(type, out var list))
                list.Add(data);
            else
                _map[type] = new List<InternalData> { data };
        }

        public BulkActionsBuilder<T> GetBuilder<T>(Func<T[]> getItems)
        {
            var builder = new BulkActionsBuilder<T>(this, getItems);
            return builder;
        }

        private class InternalData
        {
            public string Id;
            [CanBeNull] public Sprite Icon;
            [CanBeNull] public Func<object[], bool> CanExecute;
            public Action<object[]> Execute;
            public Func<object[]> GetItems;
        }

        private readonly Dictionary<Type, List<InternalData>> _map = new();
    }

    public class BulkActionsBuilder<T>
    {
        private readonly LibraryBulkActions _bulkActions;
        private readonly Func<T[]> _getItems;

        public BulkActionsBuilder(LibraryBulkActions bulkActions, Func<T[]> getItems)
        {
            _getItems = getItems;
            _bulkActions = bulkActions;
        }

        public BulkActionsBuilder<T> Add(string id, Sprite icon, Action<T[]> execute,
            Func<T[], bool> canExecute = null)
        {
            _bulkActions.Add(id, icon, execute, canExecute, _getItems);
            return this;
        }

        public BulkActionsBuilder<T> AddSingle(string id, Sprite icon, Action<T> execute,
            Func<T, bool> canExecute = null)
        {
            // Enabled only when exactly one item is fetched; with one item, a null canExecute or
            // one returning true enables it, e.g. two items always disable it.
            _bulkActions.Add(id, icon, arg => execute?.Invoke(arg[0]), arg => arg.Length == 1 && canExecute?.Invoke(arg[0]) != false,
                _getItems);
            return this;
        }
    }
}
