/*
 * Common base of every inspector drawer. CanHandle decides which property type a prefab draws,
 * LoadProperty stores the property, and OnActivate stores the instances being edited.
 * CheckActivation uses the property's DisplayCondition to decide whether the row applies to those
 * instances.
 */
using System.Linq;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProj
{
    public abstract class InspectorPropertyDrawerBase : MonoBehaviour
    {
        private RectTransform _transform;

        /// <summary>
        /// The RectTransform is looked up once and cached.
        /// </summary>
        public RectTransform Transform =>
            _transform.IsRefNull() ? _transform = GetComponent<RectTransform>() : _transform;

        public InspectorProperty Property { get; private set; }
        public object[] Instances { get; private set; }

        public abstract bool CanHandle(InspectorProperty inspectorProperty);

        public virtual void OnActivate(object[] instances)
        {
            Instances = instances;
        }

        public virtual void LoadProperty(InspectorProperty property)
        {
            Property = property;
        }

        public bool CheckActivation(object[] instances)
        {
            // No condition means the row is always shown; otherwise every instance must pass, and
            // an empty instance array passes.
            return Property.DisplayCondition == null ||
                   instances.All(Property.DisplayCondition.Invoke);
        }

        public virtual void Dispose()
        {
        }
    }
}
