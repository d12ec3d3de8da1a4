/*
 * Registry that maps source ids to MediaSource instances. Each source adds itself when injected,
 * and the screen reads from it when opening media.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class MediaManager : MonoBehaviour
    {
        public Dictionary<string, MediaSource> Sources = new Dictionary<string, MediaSource>();
        
        public void RegisterSource(string id, MediaSource source)
        {
            // Dictionary.Add throws on a duplicate or null id, so every source id must be unique.
            Sources.Add(id, source);
        }
        
        public MediaSource GetMediaSource(string id)
        {
            if (!Sources.ContainsKey(id))
                throw new Exception($"No media source registered with id {id}");
            return Sources[id];
        }
    }
}
