/*
 * For each PopupClip, copies its _media object into new _image and _video properties, keeping
 * _media.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using Newtonsoft.Json.Linq;
using Sirenix.Utilities;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [UpdaterAsset(typeof(XRSceneImporter), 2)]
    public class XRSceneVersion2To3Updater : XRSceneAssetUpdater
    {
        protected override void Internal_UpdateScene(List<JObject> components)
        {
            foreach (var obj in GetObjectsByType(components, typeof(PopupClip)))
            {
                // The token already has a parent, so Newtonsoft adds clones, and the two copies
                // are independent. Add throws if either name already exists.
                if (obj["_media"] is JObject media)
                {
                    obj.Add("_image", media);
                    obj.Add("_video", media);
                }
            }
        }
    }
}
