/*
 * Holds assets keyed by their AssetId. Add(asset) throws on a duplicate or null id, as
 * Dictionary.Add does, and Unload disposes every asset before emptying the container.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;

namespace ELNERA.XRSerializer
{
    public class XRAssetContainer : Dictionary<string, IXRAsset>
    {
        public void Add(IXRAsset asset)
        {
            Add(asset.AssetId, asset);
        }

        public void Unload()
        {
            foreach (var asset in Values)
            {
                asset.Dispose();
            }

            Clear();
        }

        public bool TryFindAsset(string assetId, out IXRAsset asset)
        {
            return TryGetValue(assetId, out asset);
        }

        public IEnumerable<IXRAsset> GetAssets()
        {
            return Values;
        }
    }
}
