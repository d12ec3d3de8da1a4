/*
 * Adds an inspector to the object's children for every AutoInspector type marked with
 * InspectorForAttribute, unless a ComponentDrawer among the children (inactive ones included)
 * already handles that component type. Each new inspector is a copy of AutoInspectorPrefab with
 * the type added through Zenject, so its injected fields are filled. The execution order of -100
 * makes Awake run before scripts at the default order of zero in the same load.
 */
using System;
using System.Linq;
using ELNERA.BaseUnity;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace ELNERA.XRProj
{
    [DefaultExecutionOrder(-100)]
    public class AutoAddInspectors : MonoBehaviour
    {
        [FormerlySerializedAs("_autoInspectorPrefab")] public GameObject AutoInspectorPrefab;

        [Inject] private IInstantiator _instantiator;

        private void Awake()
        {
            // ToDictionary throws if two child drawers report the same ComponentType.
            var drawers = GetComponentsInChildren<ComponentDrawer>(true).ToDictionary(d => d.ComponentType);
            TypeUtils.GetAllTypes(typeof(AutoInspector), false)
                .Select(type => ( Descriptor: type, Type: type.GetCustomAttribute<InspectorForAttribute>()?.Type ))
                .Where(tuple => tuple.Type != null && !drawers.ContainsKey(tuple.Type))
                .ForEach(tuple => AddInspector(tuple.Descriptor));
        }

        private void AddInspector(Type type)
        {
            // The prefab is switched off before copying, so the copy and the component added to it
            // start inactive; the prefab is switched back on afterwards.
            AutoInspectorPrefab.gameObject.SetActive(false);
            var inspectorObject = Instantiate(AutoInspectorPrefab, transform);
            ( _instantiator.InstantiateComponent(type, inspectorObject) as AutoInspector )!.name = type.Name;
            AutoInspectorPrefab.gameObject.SetActive(true);
        }

        private static Type GetComponentType(Type descriptorType)
        {
            Type baseType = descriptorType.BaseType!;
            while ( !baseType.IsGenericType )
                baseType = baseType.BaseType!;
            return baseType.GetGenericArguments()[0];
        }
    }
}
