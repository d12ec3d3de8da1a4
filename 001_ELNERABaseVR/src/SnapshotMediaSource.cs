using System;
using UnityEngine;

namespace ELNERA.BaseVR
{
    using BaseUnity;
    
    /// <summary>
    /// Runtime source for snapshots taken during a session, registered under a fixed id.
    /// </summary>
    public class SnapshotMediaSource : MediaSource
    {
        public const string ID = "SNAPSHOTS";
        
        public override string Id => ID;

        /// <summary>
        /// Request a id that's not yet taken for a snapshot
        /// </summary>
        public string GetAvailableId()
        {
            // A fresh GUID each call, so ids do not collide with earlier snapshots.
            return Guid.NewGuid().ToString();
        }
        
        /// <summary>
        /// Add a snapshot (aka a texture) to the media source. This will make it available
        /// in the downloaded snapshots feed
        /// </summary>
        public void AddSnapshot(string id, Texture2D snapshot)
        {
            // The id is used as both the asset id and its display name.
            var asset = MediaAsset.Create<ImageAsset>(snapshot, id, id);
            AddMedia(asset);
        }
    }
}
