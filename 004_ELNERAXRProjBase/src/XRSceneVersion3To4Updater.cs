/*
 * For Polygon prefab entries, moves the PolygonModel _color into the first material of the
 * XRRenderer in the same change list. If that list has no XRRenderer, one is appended with a
 * single material holding the color. Any failure is logged rather than thrown, so the rest of the
 * scene still migrates.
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
    [UpdaterAsset(typeof(XRSceneImporter), 3)]
    public class XRSceneVersion3To4Updater : XRSceneAssetUpdater
    {
        protected override void OnFindPrefab(string prefabId, JObject prefabChanges)
        {
            if (prefabId != "Polygon") return;

            try
            {
                // There is no null check here: a missing change list makes Find throw, and the
                // catch below logs it.
                var collection = (JArray)prefabChanges.Values().FirstOrDefault();

                if (Find<PolygonModel>(collection, out var polygon))
                {
                    var color = polygon["_color"];
                    // The color is taken out of PolygonModel before it is written to the renderer.
                    polygon.Remove("_color");
                    
                    if (Find<XRRenderer>(collection, out var renderer))
                    {
                        // Only the first material entry receives the color.
                        renderer["_xrMaterials"].First["_color"] = color;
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
                                    new JObject { ["_color"] = color }
                                }
                            }
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Wraps the original exception so the cause appears in the log.
                Debug.LogException(new Exception("An error was encountered while updating PolygonModel from SceneAsset", e));
            }
        }
        
        protected override void Internal_UpdateScene(List<JObject> components)
        {
        }
    }
}
