/*
 * In every XRRenderer's _xrMaterials, changes an _alphaMode of 2 to 1 and keeps every other value.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using Newtonsoft.Json.Linq;

namespace ELNERA.XRProjBase
{
    [UpdaterAsset(typeof(XRSceneImporter), 7)]
    public class XRSceneVersion7To8Updater : XRSceneAssetUpdater
    {
        private const string ALPHA_MODE = "_alphaMode";
        protected override void Internal_UpdateScene(List<JObject> components)
        {
            foreach (var obj in GetObjectsByType(components, typeof(XRRenderer)))
            {
                if (obj.TryGetValue("_xrMaterials", out var token))
                {
                    // Each entry is cast to JObject, so an entry that is not an object throws.
                    foreach (JObject mat in (JArray)token)
                    {
                        if (mat.TryGetValue(ALPHA_MODE, out var val))
                        {
                            var alphaMode = val.ToObject<int>();
                            // For example, 2 becomes 1, while 0 and 3 stay as they are. Materials
                            // without the key are untouched.
                            mat[ALPHA_MODE] = alphaMode == 2 ? 1 : alphaMode;
                        }
                    }
                }
            }
        }
    }
}
