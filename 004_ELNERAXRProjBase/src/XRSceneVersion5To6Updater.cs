/*
 * For Polygon prefab entries, copies the PolygonModel _image into _textureOverride on the first
 * XRRenderer material, appending an XRRenderer when the list has none. When _animateTexture is
 * true, it also appends a TextureAnimation component whose _speed comes from _animateTextureSpeed.
 * None of the old PolygonModel fields are removed.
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
    [UpdaterAsset(typeof(XRSceneImporter), 5)]
    public class XRSceneVersion5To6Updater : XRSceneAssetUpdater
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
                    // If _image is absent this is null and is still written as the override.
                    var image = polygon["_image"];

                    if (Find<XRRenderer>(collection, out var renderer))
                    {
                        // Assigning a token that already has a parent stores a clone, so _image
                        // also stays on the polygon.
                        renderer["_xrMaterials"].First["_textureOverride"] = image;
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
                                    new JObject { ["_textureOverride"] = image }
                                }
                            }
                        });
                    }
                    
                    var animateToggle = polygon["_animateTexture"];
                    var animateSpeed = polygon["_animateTextureSpeed"];

                    // Absent or false leaves no animation component.
                    if (animateToggle != null && animateToggle.ToObject<bool>())
                    {
                        var newComponent = new JObject
                        {
                            ["ComponentType"] = typeof(TextureAnimation).AssemblyQualifiedName,
                            ["SerializedProperties"] = new JObject
                            {
                                ["_speed"] = animateSpeed
                            }
                        };
                        
                        // Appended to the same change list, so the collection pass that runs after
                        // this hook picks it up.
                        collection.Add(newComponent);
                    }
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
