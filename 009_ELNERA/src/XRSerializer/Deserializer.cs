/*
 * Rebuilds a GameObject hierarchy from JSON, where each element is either a plain object whose
 * components are created from stored data or a prefab instance with per-object overrides.
 * Deserialize creates a hidden helper parent and loads every element under it. The first loaded
 * element becomes the root and the rest are parented beneath it; cross-object references are then
 * resolved and completion callbacks fired, before the root is detached and the helper destroyed.
 * One JsonRefsResolver is shared by every component load, collecting reference fields until
 * ResolveRefs runs. CreateParentHelper must run before any element loads.
 */
using System;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using Newtonsoft.Json;
using Newtonsoft.Json.Utilities;
using UnityEngine;

namespace ELNERA.XRSerializer
{
    public class Deserializer
    {
        private readonly JsonRefsResolver _refsResolver;
        /// <summary>
        /// Inactive holder created anew on each Deserialize call; children under it stay inactive
        /// in the hierarchy until the root is detached.
        /// </summary>
        private Transform _parentHelper;

        public Deserializer()
        {
            // Keeps the generic dictionary and list types that Json.NET needs available on
            // ahead-of-time compiled platforms.
            AotHelper.EnsureDictionary<string, object>();
            AotHelper.EnsureList<string>();
            _refsResolver = new JsonRefsResolver();
        }

        private void CreateParentHelper()
        {
            var helper = new GameObject() { hideFlags = HideFlags.None };
            helper.SetActive(false);
            _parentHelper = helper.transform;
        }

        public T Deserialize<T>(string json)
        {
            return Deserialize(json).GetComponent<T>();
        }

        public GameObject Deserialize(string json)
        {
            CreateParentHelper();

            // The first element that loads becomes the root, and every later object is parented under it.
            var data = JsonConvert.DeserializeObject<SerializedObjectCollection>(json);
            GameObject main = null;
            for (var i = 0; i < data.Count; i++)
            {
                var go = Internal_DeserializeObject(data[i]);
                if (go.IsRefNull())
                {
                    continue;
                }

                // If an element fails to load, the next loaded element can still become the root.
                if (main == null)
                {
                    // we assign the first deserialized object as the root
                    main = go;
                    // Deactivated so that it stays inactive when it is detached from the inactive
                    // helper at the end; the caller receives an inactive root.
                    main.SetActive(false);
                }
                else
                {
                    go.transform.parent = main.transform;
                }
            }

            // references are resolved only after all objects and prefab instances are set up
            ResolveRefs(main!);
            // The root must leave the helper first, because destroying the helper destroys its
            // children; the other loaded objects survive because they are parented under the root.
            main.transform.parent = null;
            UnityEngine.Object.DestroyImmediate(_parentHelper.gameObject);
            return main!;
        }

        private void ResolveRefs(GameObject root)
        {
            // The map covers the whole root hierarchy, so references between separate elements can
            // be bound now that all of them exist; each object's OnDeserializationComplete runs
            // only after binding.
            var serMap = root.GetSerializationMap();
            _refsResolver.ResolveReferences(serMap);
            foreach (var serObj in serMap.Values)
            {
                serObj.OnDeserializationComplete();
            }
        }

        private GameObject Internal_DeserializeObject(IXRObjectData data)
        {
            switch (data)
            {
                case PrefabInstanceData prefab:
                    return DeserializePrefabInstance(prefab);
                case SerializedObjectData obj:
                    return DeserializeObject(obj);
                default:
                    // Only the two known element kinds can load; any other data aborts the whole
                    // call.
                    throw new InvalidOperationException("something is terribly wrong!");
            }
        }

        private GameObject DeserializeObject(SerializedObjectData data)
        {
            // we parent this object under a different GameObject temporarily while its components are deserialized
            var go = new GameObject();
            go.transform.parent = _parentHelper;
            foreach (var comp in data)
            {
                DeserializeComponent(comp, go);
            }

            return go;
        }

        private GameObject DeserializePrefabInstance(PrefabInstanceData instData)
        {
            var prefab = XRAssetDatabase.FindAssetById<XRPrefabAsset>(instData.AssetId);
            // An unknown asset id yields null, which the caller skips, so that element cannot
            // become the root.
            if (prefab == null)
            {
                return null;
            }

            var instance = prefab.CreateInstance();
            instance.transform.parent = _parentHelper;

            var serMap = instance.GetInstanceMap();

            // Each change key names an object inside the prefab instance, and keys missing from
            // the instance map are ignored; each stored component override is applied to that
            // object's GameObject, reusing an existing component of that type.
            foreach (var change in instData.Changes)
            {
                if (!serMap.TryGetValue(change.Key, out var serRef))
                {
                    continue;
                }

                foreach (var prop in change.Value)
                {
                    DeserializeComponent(prop, serRef.gameObject);
                }
            }

            return instance;
        }

        private void DeserializeComponent(SerializedComponentData component, GameObject target)
        {
            XRPropertiesDeserializer.DeserializeComponent(component, target, _refsResolver);
        }
    }
}
