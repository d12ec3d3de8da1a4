using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Hands out drawers by the type of the object to show. The drawers under this object (hand
    /// written ones and those AutoAddInspectors adds) are the templates; the one whose ComponentType
    /// is the closest base of the object's type is copied, injected, and reused after Dispose.
    /// </summary>
    public class ComponentDrawerPool : MonoBehaviour
    {
        [Inject] private IInstantiator _instantiator;

        private ComponentDrawer[] _templates;
        private readonly Dictionary<ComponentDrawer, Stack<ComponentDrawer>> _free = new Dictionary<ComponentDrawer, Stack<ComponentDrawer>>();
        private readonly Dictionary<ComponentDrawer, ComponentDrawer> _templateOf = new Dictionary<ComponentDrawer, ComponentDrawer>();

        /// <summary>
        /// Gathered on first use, once AutoAddInspectors (which runs first) has added its
        /// inspectors, and before any copy is parked here.
        /// </summary>
        private ComponentDrawer[] Templates => _templates ??= GetComponentsInChildren<ComponentDrawer>(true);

        public bool TryGetInspectorFor(object obj, out ComponentDrawer drawer, Transform parent = null, bool worldPositionStays = false, bool init = true)
        {
            drawer = null;
            if (obj == null) return false;
            return TryGet(obj.GetType(), obj, out drawer, parent, worldPositionStays, init);
        }

        /// <summary>
        /// One drawer for several objects (a multi-selection); the drawer's type must fit them all,
        /// and it is initialised with the whole array.
        /// </summary>
        public bool TryGetInspectorForArray(object[] objs, out ComponentDrawer drawer, Transform parent = null, bool worldPositionStays = false, bool init = true)
        {
            drawer = null;
            if (objs == null || objs.Length == 0 || objs.Any(o => o == null)) return false;
            var template = FindTemplate(objs[0].GetType());
            if (template == null || !objs.All(template.ComponentType.IsInstanceOfType)) return false;
            return TryGet(objs[0].GetType(), objs, out drawer, parent, worldPositionStays, init);
        }

        public void Dispose(ComponentDrawer drawer)
        {
            if (drawer == null) return;
            drawer.Dispose();
            if (!_templateOf.TryGetValue(drawer, out var template))
            {
                Destroy(drawer.gameObject);
                return;
            }

            drawer.gameObject.SetActive(false);
            drawer.transform.SetParent(transform, false);
            if (!_free[template].Contains(drawer))
                _free[template].Push(drawer);
        }

        private bool TryGet(Type type, object value, out ComponentDrawer drawer, Transform parent, bool worldPositionStays, bool init)
        {
            drawer = null;
            var template = FindTemplate(type);
            if (template == null) return false;

            if (!_free.TryGetValue(template, out var free))
                _free[template] = free = new Stack<ComponentDrawer>();

            // A parked copy may have been destroyed with its last parent.
            while (free.Count > 0 && drawer == null)
                drawer = free.Pop();

            if (drawer == null)
            {
                drawer = _instantiator.InstantiatePrefabForComponent<ComponentDrawer>(template, transform);
                drawer.gameObject.SetActive(false);
                drawer.name = template.name;
                _templateOf[drawer] = template;
            }

            drawer.Pool = this;
            drawer.transform.SetParent(parent != null ? parent : transform, worldPositionStays);
            if (init)
            {
                drawer.gameObject.SetActive(true);
                drawer.Init(value);
            }

            return true;
        }

        private ComponentDrawer FindTemplate(Type type)
        {
            return Templates.Where(t => t.ComponentType != null && t.ComponentType.IsAssignableFrom(type))
                            .OrderByDescending(t => Depth(t.ComponentType))
                            .FirstOrDefault();
        }

        private static int Depth(Type type)
        {
            var depth = 0;
            for (var t = type; t != null; t = t.BaseType) depth++;
            return depth;
        }
    }
}
