/*
 * Renames _relativePosition to _position on every PopupSettings object in the scene, including
 * nested ones.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using Newtonsoft.Json.Linq;
using Sirenix.Utilities;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [UpdaterAsset(typeof(XRSceneImporter), 0)]
    public class XRSceneVersion0To1Updater : XRSceneAssetUpdater
    {
        protected override void Internal_UpdateScene(List<JObject> components)
        {
            // Objects without _relativePosition are left as they are.
            RenameProperty(components, typeof(PopupSettings), "_relativePosition", "_position");
        }
    }
}
