/*
 * Sends track and clip operations to the processor class whose AnimationProcessorForAttribute
 * names the item's type or its nearest base type. A static map from handled type to processor type
 * is built once, on first lookup, from the IAnimationItemProcessor types listed by TypeUtils and
 * shared by every instance. Each instance creates a processor through the container the first time
 * an item type needs one, then caches it per item type. An empty result is cached too, and an
 * operation without a processor does nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ELNERA.BaseUnity;
using Zenject;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Finds the processor for a track or clip by the <see cref="AnimationProcessorForAttribute"/>
    /// of the processor classes: the one for the item's own type, else for its nearest base type.
    /// Processors are created once, through the container, when first needed.
    /// </summary>
    public class AnimationProcessorService : IAnimationProcessorService
    {
        /// <summary>
        /// Filled lazily. When two processors name the same type, the one scanned later overwrites
        /// the other.
        /// </summary>
        private static Dictionary<Type, Type> _processorTypes;

        private readonly IInstantiator _instantiator;
        /// <summary>
        /// Keyed by the item's concrete type, so two item types sharing a base processor each get
        /// their own instance.
        /// </summary>
        private readonly Dictionary<Type, IAnimationItemProcessor> _processors = new Dictionary<Type, IAnimationItemProcessor>();

        public AnimationProcessorService(IInstantiator instantiator)
        {
            _instantiator = instantiator;
        }

        public void Evaluate(TimelineTrack track, float time, PlayerState state)
        {
            // A null track is ignored.
            if (track == null)
            {
                return;
            }

            GetProcessor<ITrackProcessor>(track.GetType())?.Evaluate(track, time, state);
        }

        public void Reset(TimelineTrack track)
        {
            if (track == null)
            {
                return;
            }

            GetProcessor<ITrackProcessor>(track.GetType())?.Reset(track);
        }

        public void Invert(TimelineTrack track)
        {
            GetProcessor<ITrackProcessor>(track.GetType())?.Invert(track);
        }

        /// <summary>
        /// The processor is chosen by the clip's type, not the track's.
        /// </summary>
        public void Evaluate(ActionTrack track, TimelineClip clip, float normalizedTime, PlayerState state)
        {
            GetProcessor<IClipProcessor>(clip.GetType())?.Evaluate(track, clip, normalizedTime, state);
        }

        public void OnEnter(ActionTrack track, TimelineClip clip, float normalizedTime)
        {
            GetProcessor<IClipProcessor>(clip.GetType())?.OnEnter(track, clip, normalizedTime);
        }

        public void OnExit(ActionTrack track, TimelineClip clip, float normalizedTime = 1f)
        {
            GetProcessor<IClipProcessor>(clip.GetType())?.OnExit(track, clip, normalizedTime);
        }

        public void Invert(TimelineClip clip)
        {
            GetProcessor<IClipProcessor>(clip.GetType())?.Invert(clip);
        }

        /// <summary>
        /// Null when no processor is registered for the type or any of its bases.
        /// </summary>
        private TProcessor GetProcessor<TProcessor>(Type itemType) where TProcessor : class
        {
            if (_processors.TryGetValue(itemType, out var cached))
            {
                // If the processor cached for this type does not implement TProcessor, the result
                // is null.
                return cached as TProcessor;
            }

            IAnimationItemProcessor processor = null;
            var map = GetProcessorTypes();
            // For Derived : Base with only Base registered, Derived finds nothing and Base
            // matches. The walk ends after object, whose BaseType is null.
            for (var type = itemType; type != null; type = type.BaseType)
            {
                if (map.TryGetValue(type, out var processorType))
                {
                    // Created through the container so the processor gets its injected
                    // dependencies.
                    processor = (IAnimationItemProcessor)_instantiator.Instantiate(processorType);
                    break;
                }
            }

            // Stored under the item type that was asked for, not the base type that matched, so
            // the next lookup needs no walk.
            _processors[itemType] = processor;
            return processor as TProcessor;
        }

        private static Dictionary<Type, Type> GetProcessorTypes()
        {
            if (_processorTypes == null)
            {
                var map = new Dictionary<Type, Type>();
                foreach (var type in TypeUtils.GetAllTypes(typeof(IAnimationItemProcessor)))
                {
                    var attribute = type.GetCustomAttribute<AnimationProcessorForAttribute>();
                    // Processor types without the attribute are left out of the map.
                    if (attribute != null)
                    {
                        map[attribute.Type] = type;
                    }
                }

                // Published only once the whole map is built.
                _processorTypes = map;
            }

            return _processorTypes;
        }
    }
}
