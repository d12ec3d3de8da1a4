/*
 * Base for media providers. Each one holds media by id, registers itself with the injected
 * MediaManager under its Id, and raises events when media is added or removed so listeners can
 * update.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace ELNERA.BaseVR
{
    using BaseUnity;
    using UnityObject = Object;
    
    public abstract class MediaSource : MonoBehaviour
    {
        public readonly Dictionary<string, IMedia> MediaMap = new Dictionary<string, IMedia>();

        public UnityEvent<string, IMedia> OnAddMedia = new GenericEvent<string, IMedia>();
        public UnityEvent<string> OnRemoveMedia = new GenericEvent<string>();
        
        public abstract string Id { get; }

        protected virtual void Awake()
        {
            
        }

        public void AddMedia(MediaAsset data)
        {
            AddMedia(data.AssetId, data);
        }
        
        public void AddMedia(string mediaId, IMedia media)
        {
            // Add throws on a duplicate id, and in that case the event does not fire.
            MediaMap.Add(mediaId, media);
            OnAddMedia.Invoke(mediaId, media);
        }

        public void RemoveMedia(string id)
        {
            // The remove event fires even when the id was not present.
            MediaMap.Remove(id);
            OnRemoveMedia.Invoke(id);
        }

        [Inject]
        protected virtual void Constructor(MediaManager manager)
        {
            manager.RegisterSource(Id, this);
        }
        
        [CanBeNull]
        public IMedia Get(string id)
        {
            if (!MediaMap.TryGetValue(id, out var media))
            {
                Debug.LogError($"Media \"{id}\" was not registered");
                return null;
            }
            
            return media;
        }

        /// <summary>
        /// Casts the looked-up media; stored media of another type throws InvalidCastException.
        /// </summary>
        public TMedia GetMedia<TMedia>(string id) where TMedia : IMedia => (TMedia) Get(id);
    }
}
