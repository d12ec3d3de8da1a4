/*
 * Remembers the value each animated property had before animation touched it, so that value can be
 * written back later. AnimateProperties calls Internal_AnimateProperties, which builds an
 * AnimatedPropertyValue per property; that struct reads the current value through the property's
 * getter at construction. ResetProperties, ResetProperty and ResetAllProperties write those
 * captured values back through the setters and drop the entries. All of them share _componentMap,
 * a two-level map from component to property id to captured value. IsPlaying is updated by
 * AnimateProperties and ResetProperties, and raises OnChangePlayStatus only when it really
 * changes.
 */
using System.Collections.Generic;
using ModestTree;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class AnimatedObject : MonoBehaviour
    {
        /// <summary>
        /// Written only through the private IsPlaying setter, so every change goes past the event
        /// below.
        /// </summary>
        private bool _isPlaying;

        public bool IsPlaying
        {
            get => _isPlaying;
            private set
            {
                // Setting the same value again raises nothing; only a true-to-false or
                // false-to-true change notifies.
                if (_isPlaying != value)
                {
                    _isPlaying = value;
                    OnChangePlayStatus?.Invoke(_isPlaying);
                }
            }
        }

        /// <summary>
        /// Receives the new IsPlaying value each time it changes.
        /// </summary>
        public event OnChangePlayStatusDelegate OnChangePlayStatus;

        /// <summary>
        /// Inner maps can become empty after removals while their component key stays in place;
        /// HasAnimatedProperties counts only non-empty inner maps.
        /// </summary>
        private readonly AnimatedComponentMap _componentMap = new AnimatedComponentMap();

        /// <summary>
        /// Starts tracking a given set of properties.
        /// </summary>
        /// <param name="props">Properties to track.</param>
        public void AnimateProperties(IEnumerable<AnimatedProperty> props, PlayerState state)
        {
            // Properties are recorded before IsPlaying changes, so OnChangePlayStatus handlers
            // already see the new properties tracked.
            Internal_AnimateProperties(props);
            IsPlaying = state.IsPlaying;
        }

        private void Internal_AnimateProperties(IEnumerable<AnimatedProperty> props)
        {
            foreach (var prop in props)
            {
                var target = prop.Target;
                // The first property seen for a component creates that component's inner map.
                if (!_componentMap.TryGetValue(target, out var propMap))
                {
                    propMap = new AnimatedPropertyMap();
                    _componentMap.Add(target, propMap);
                }

                // A property that is already tracked keeps its first captured default. Capturing
                // it again would record the animated value as the default, and Dictionary.Add
                // would throw on the duplicate id.
                if (!propMap.ContainsKey(prop.Id))
                {
                    propMap.Add(prop);
                }
            }
        }

        /// <summary>
        /// Does not track any further changes on a given set of properties.
        /// </summary>
        /// <param name="props">Properties to track.</param>
        public void ResetProperties(IEnumerable<AnimatedProperty> props)
        {
            foreach (var prop in props)
            {
                // Properties that were never tracked are skipped without error.
                if (_componentMap.TryGetValue(prop.Target, out var propMap))
                {
                    var propId = prop.Id;
                    if (propMap.TryGetValue(propId, out var origin))
                    {
                        // The entry is removed and then its captured value is written back through
                        // the property's setter.
                        propMap.Remove(propId);
                        origin.ApplyDefault();
                    }
                }
            }

            // IsPlaying drops to false only once no component has any tracked property left.
            if (!HasAnimatedProperties())
            {
                IsPlaying = false;
            }
        }

        /// <summary>
        /// Does not track any further changes on any tracked properties.
        /// </summary>
        public void ResetAllProperties()
        {
            // Restores every captured value and empties each inner map, but the component keys
            // stay and IsPlaying is left as it was.
            foreach (var componentEntry in _componentMap.Values)
            {
                foreach (var propEntry in componentEntry.Values)
                {
                    propEntry.ApplyDefault();
                }

                componentEntry.Clear();
            }
        }

        /// <summary>
        /// Get the default value of a tracked property.
        /// </summary>
        /// <param name="propId">Identifier of a tracked property.</param>
        /// <typeparam name="T">The type of the target property being tracked.</typeparam>
        public T GetDefault<T>(Component target, string propId)
        {
            // Gives default(T) when the component or id is not tracked, for example 0 for an int
            // or null for a reference type.
            if (!_componentMap.TryGetValue(target, out var propGroup) || !propGroup.TryGetValue(propId, out var entry))
            {
                return default;
            }

            // The cast unboxes the captured object. For value types, T must be the exact runtime
            // type: a boxed int cast to float throws InvalidCastException.
            return (T)entry.Default;
        }

        public void ResetProperty(Component target, string propId)
        {
            // Requires both target and propId to be tracked, because the dictionary indexers throw
            // KeyNotFoundException otherwise.
            var propMap = _componentMap[target];
            propMap[propId].ApplyDefault();
            // Unlike ResetProperties, this leaves IsPlaying unchanged even when the last property
            // is removed.
            propMap.Remove(propId);
        }

        public bool IsAnimated(Component component)
        {
            // A component with no inner map returns false at once.
            return _componentMap.TryGetValue(component, out var componentMap)
                   && !componentMap.IsEmpty();
        }

        private bool HasAnimatedProperties()
        {
            // Stops at the first component that still has at least one tracked property.
            foreach (var componentMap in _componentMap.Values)
            {
                if (componentMap.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Keyed by AnimatedProperty.Id, one map per target component.
    /// </summary>
    public class AnimatedPropertyMap : Dictionary<string, AnimatedPropertyValue>
    {
        public void Add(AnimatedProperty property)
        {
            // The default is captured here, at the moment of adding. Add throws ArgumentException
            // on a duplicate Id, which is why Internal_AnimateProperties checks ContainsKey first.
            var origin = new AnimatedPropertyValue(property);
            Add(property.Id, origin);
        }
    }

    /// <summary>
    /// A struct: copies share the same Property delegates and the same captured Default object.
    /// </summary>
    public struct AnimatedPropertyValue
    {
        public AnimatedProperty Property { get; }
        public object Default { get; }

        public AnimatedPropertyValue(AnimatedProperty property)
        {
            Property = property;
            // Default is whatever the getter returns now; for the Colors entry built by
            // ColorTrack, that is null.
            Default = property.Get();
        }

        public void ApplyDefault()
        {
            // Writes through the property's setter delegate, so custom setters such as
            // ColorTrack's can react instead of storing the value.
            Property.Set(Default);
        }
    }

    /// <summary>
    /// Keyed by component reference.
    /// </summary>
    public class AnimatedComponentMap : Dictionary<Component, AnimatedPropertyMap> { }
}
