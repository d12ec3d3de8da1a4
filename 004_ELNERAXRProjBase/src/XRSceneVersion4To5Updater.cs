/*
 * For Polygon prefab entries, replaces the PolygonModel _textureScale with its reciprocal, stored
 * as _uvTiling on the first XRRenderer material. If that list has no XRRenderer, one is appended
 * with a single material. Errors are logged without detail.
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
    [UpdaterAsset(typeof(XRSceneImporter), 4)]
    public class XRSceneVersion4To5Updater : XRSceneAssetUpdater
    {
        protected override void OnFindPrefab(string prefabId, JObject prefabChanges)
        {
            if (prefabId != "Polygon") return;

            try
            {
                var collection = (JArray)prefabChanges.Values().FirstOrDefault();

                if (collection == null) return;

                if (Find<PolygonModel>(collection, out var polygon))
                {
                    var textureScale = polygon["_textureScale"];

                    // Without _textureScale the polygon is left unchanged.
                    if (textureScale == null) return;

                    // For example, a scale of 2 gives a tiling of 0.5 and a scale of 0.25 gives 4.
                    // A scale of 0 gives float Infinity, not an exception.
                    float tiling = 1 / textureScale.ToObject<float>();

                    if (Find<XRRenderer>(collection, out var renderer))
                    {
                        renderer["_xrMaterials"].First["_uvTiling"] = tiling;
                    }
                    else
                    {
                        collection.Add(new JObject
                        {
                            ["ComponentType"] = typeof(XRRenderer).AssemblyQualifiedName,
                            ["SerializedProperties"] = new JObject
                            {
                                ["_xrMaterials"] = new JArray()
                                {
                                    new JObject { ["_uvTiling"] = tiling }
                                }
                            }
                        });
                    }
                    
                    // Removed only after the tiling has been written, so a failure earlier keeps
                    // the original value.
                    polygon.Remove("_textureScale");
                }
            }
            catch (Exception)
            {
                // The caught exception is not included in the log.
                Debug.LogError("An error was encountered while updating PolygonModel from SceneAsset");
            }
        }

        protected override void Internal_UpdateScene(List<JObject> components)
        {
        }
    }
}
