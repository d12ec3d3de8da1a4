/*
 * Derives the _arrowMode of each SpinClip's _arrowData from its _fill and _drawMultiple values and
 * stores the enum as an int.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using Newtonsoft.Json.Linq;

namespace ELNERA.XRProjBase
{
    [UpdaterAsset(typeof(XRSceneImporter), 6)]
    public class XRSceneVersion6To7Updater : XRSceneAssetUpdater
    {
        protected override void Internal_UpdateScene(List<JObject> components)
        {
            foreach (var obj in GetObjectsByType(components, typeof(SpinClip)))
            {
                if (obj["_arrowData"] is JObject arrowData)
                {
                    var fill = arrowData["_fill"].ToObject<float>();
                    var drawMultiple = arrowData["_drawMultiple"].ToObject<bool>();
                    var mode = GetArrowMode(fill, drawMultiple);
                    arrowData["_arrowMode"] = (int)mode;
                }
            }
        }

        /// <summary>
        /// For example, with drawMultiple 90 gives Three, 150 gives Two, and 270 falls through to
        /// One. Without it, 180 gives Half and 181 gives One.
        /// </summary>
        private SpinArrowMode GetArrowMode(float fill, bool drawMultiple)
        {
            if (drawMultiple)
            {
                if (fill <= 120f) return SpinArrowMode.Three;
                if (fill <= 180f) return SpinArrowMode.Two;
            }

            if (fill <= 180f) return SpinArrowMode.Half;
            return SpinArrowMode.One;
        }
    }
}
