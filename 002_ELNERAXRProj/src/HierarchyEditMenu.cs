/*
 * Builds the hierarchy edit menu from context-menu providers that are collected once, at
 * injection. Constructor scans the types found for HierarchyContextMenu, instantiates each one
 * carrying target attributes, and indexes the instances by target component type. AddOptions then
 * keeps the component types that every selected transform has and calls their providers in
 * ascending Order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using Sirenix.Utilities;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class HierarchyEditMenu : ContextMenuBuilder
    {
        private ISelectionManager _selectionManager;
        private Dictionary<Type, List<HierarchyContextMenu>> _contextMenuProviders;

        [Inject]
        public void Constructor(IInstantiator instantiator, ISelectionManager selectionManager)
        {
            _selectionManager = selectionManager;
            _contextMenuProviders = GetContextMenuProviders(instantiator);
        }

        public override void AddOptions()
        {
            // If any selected object is not editable, no options are added at all.
            if (!_selectionManager.All(s => s.IsEditable()))
            {
                return;
            }
            
            var selection = _selectionManager.Selected;
            // With an empty selection, All is true for every key, so every provider is called with
            // an empty list.
            var componentTypes = _contextMenuProviders.Keys.Where(componentType => selection.All(t => t.TryGetComponent(componentType, out _)));
            // A provider registered for two matching component types appears twice here and adds
            // its items twice.
            var providers = componentTypes.SelectMany(componentType => _contextMenuProviders[componentType]);

            // OrderBy is stable, so providers with equal Order keep the dictionary's enumeration
            // order. For example, providers at orders 10, 0 and 1 run as 0, 1, 10.
            foreach (var provider in providers.OrderBy(menu => menu.GetType().GetAttribute<HierarchyContextMenuTargetAttribute>().Order))
            {
                provider.AddMenuItems(this, selection);
            }
        }

        public static Dictionary<Type, List<HierarchyContextMenu>> GetContextMenuProviders(IInstantiator instantiator)
        {
            Dictionary<Type, List<HierarchyContextMenu>> result = new Dictionary<Type, List<HierarchyContextMenu>>();
            var types = typeof(HierarchyContextMenu).GetAllTypes();

            foreach (var type in types)
            {
                var componentTypes = type.GetAttributes<HierarchyContextMenuTargetAttribute>().Select(attribute => attribute.TargetComponent).ToArray();
                // Types without the attribute, such as the abstract base, are skipped.
                if (componentTypes.Length == 0)
                {
                    continue;
                }

                // Creates one instance per type through the Zenject instantiator, so the
                // provider's injection runs; that instance is shared by all of the type's target
                // component types.
                var instance = (HierarchyContextMenu) instantiator.Instantiate(type);
                foreach (var componentType in componentTypes)
                {
                    if (!result.TryGetValue(componentType, out var list))
                    {
                        list = new List<HierarchyContextMenu>();
                        result.Add(componentType, list);
                    }

                    list.Add(instance);
                }
            }

            return result;
        }
    }
}
