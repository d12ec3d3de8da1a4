/*
 * Sets Mode to 1 on the Hotspot component of every prefab entry with the asset id Hotspot,
 * creating that component when it is absent. All of the work happens in the prefab hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using Newtonsoft.Json.Linq;
using Sirenix.Utilities;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [UpdaterAsset(typeof(XRSceneImporter), 1)]
    public class XRSceneVersion1To2Updater : XRSceneAssetUpdater
    {
        /// <summary>
        /// Empty, because the migration runs in OnFindPrefab while components are being collected.
        /// </summary>
        protected override void Internal_UpdateScene(List<JObject> components)
        {
        }

        protected override void OnFindPrefab(string prefabId, JObject prefabChanges)
        {
            if (prefabId != "Hotspot") return;

            // Only the first value of Changes is examined; other change lists are left alone.
            var collection = (JArray)prefabChanges.Values().FirstOrDefault();

            if (collection == null) return;

            // If no Hotspot exists, one is appended with empty properties so that the Mode set
            // below has somewhere to live.
            if (!TryFindHotspotProps(collection, out var hotspot))
            {
                hotspot = new JObject();
                
                var component = new JObject
                {
                    { "ComponentType", typeof(Hotspot).AssemblyQualifiedName },
                    { "SerializedProperties", hotspot }
                };
                
                collection.Add(component);
            }

            // Overwrites any Mode value already present.
            hotspot["Mode"] = 1;
        }
        
        /// <summary>
        /// Matches the exact type and returns the first match.
        /// </summary>
        private bool TryFindHotspotProps(JArray components, out JObject hotspot)
        {
            foreach (var c in components)
            {
                var type = c["ComponentType"].ToObject<Type>();
                if (type == typeof(Hotspot))
                {
                    hotspot = (JObject)c["SerializedProperties"];
                    return true;
                }
            }

            hotspot = null;
            return false;
        }
    }
}
