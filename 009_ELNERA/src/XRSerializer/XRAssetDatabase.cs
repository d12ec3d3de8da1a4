/*
 * Keeps a global, static list of asset containers and looks up assets by id across them in the
 * order they were added, returning the first match.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRSerializer
{
    public static class XRAssetDatabase
    {
        public static void AddAssetContainer(XRAssetContainer container)
        {
            _containers.Add(container);
        }

        public static void RemoveAssetContainer(XRAssetContainer container)
        {
            // Removing a container also disposes all of its assets.
            container.Unload();
            _containers.Remove(container);
        }

        public static void Clear()
        {
            while (_containers.Count > 0)
            {
                RemoveAssetContainer(_containers[0]);
            }
        }

        public static IXRAsset FindAssetById(string assetId)
        {
            foreach (var container in _containers)
            {
                if (container.TryGetValue(assetId, out var asset))
                {
                    return asset;
                }
            }

            Debug.LogWarning($"Asset id \"{assetId}\" could not be found");
            // A miss logs a warning and returns null rather than throwing.
            return null;
        }

        public static TAsset FindAssetById<TAsset>(string assetId) where TAsset : IXRAsset
        {
            // Throws InvalidCastException when the id names an asset of another type.
            return (TAsset)FindAssetById(assetId);
        }

        private static readonly List<XRAssetContainer> _containers = new List<XRAssetContainer>();
    }
}
