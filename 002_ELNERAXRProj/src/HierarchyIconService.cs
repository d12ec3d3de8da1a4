/*
 * Builds a lookup from serialized XRNode-compatible type names to sprites once in Awake, and
 * resolves a sprite for a transform from it. Icon providers among this object's child components
 * are asked first, in the order GetComponentsInChildren returns them. If none of them answers, the
 * transform's XRNode component is matched against the mapped types. Awake must run before
 * ResolveIcon, since both fields stay null until then.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.XRProj
{
    public class HierarchyIconService : TypeIconService<HierarchyIconService.IconData>, IHierarchyIconService
    {
        [Serializable]
        public struct IconData : ITypeIconData
        {
            [SerializeField, TypeSelector(typeof(XRNode), true)]
            private string _typeName;

            [SerializeField, FormerlySerializedAs("Icon")]
            private Sprite _icon;

            public string TypeName => _typeName;
            public Sprite Icon => _icon;
        }

        private Dictionary<Type, Sprite> _iconMap;
        private ICustomIconProvider[] _customProviders;

        /// <summary>
        /// A type name listed twice drops every entry for that name, so the type gets no icon at
        /// all. Names that Type.GetType cannot resolve are skipped as well.
        /// </summary>
        private void Awake()
        {
            // create dictionary only for unique type names
            _iconMap = Icons
                .GroupBy(data => data.TypeName)
                .Where(groupData => groupData.Count() == 1)
                .Select(groupData => groupData.First())
                .Where(data => Type.GetType(data.TypeName) != null)
                .ToDictionary(
                    data => Type.GetType(data.TypeName),
                    data => data.Icon);

            _customProviders = GetComponentsInChildren<ICustomIconProvider>();
        }

        [CanBeNull]
        public Sprite ResolveIcon(Transform targetTransform)
        {
            if (TryResolveCustomIcon(targetTransform, out var customIcon))
            {
                return customIcon;
            }

            // A transform with no XRNode and no custom icon gets null. When several mapped types
            // match, for example a base type and a derived type, the first key in dictionary
            // enumeration order wins.
            if (!targetTransform.TryGetComponent<XRNode>(out var instance))
            {
                return null;
            }

            // find the first map type that is compatible with the scene object instance
            return _iconMap.Keys
                .Where(mapType => mapType.IsInstanceOfType(instance))
                .Select(mapType => _iconMap[mapType])
                .FirstOrDefault();
        }

        /// <summary>
        /// Stops at the first provider that reports success. The icon is set to null on failure so
        /// the out parameter is always assigned.
        /// </summary>
        public bool TryResolveCustomIcon(Transform target, out Sprite icon)
        {
            foreach (var provider in _customProviders)
            {
                if (provider.TryResolveIcon(target, out icon))
                {
                    return true;
                }
            }

            icon = null;
            return false;
        }
    }
}
