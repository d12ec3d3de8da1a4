// Stand-in for UnityEngine.AssetBundle: bundles are archives in the engine's own binary format,
// which nothing here can read, so loading one reports it as Unity does for data it cannot read
// (an error logged, null returned). No bundle object is ever made.
using System.IO;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        private AssetBundle()
        {
        }

        public static AssetBundle LoadFromStream(Stream stream)
        {
            Debug.LogError("Unable to read the asset bundle: the engine's bundle format is not available here.");
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object => null;

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            var request = new AssetBundleRequest();
            request.Complete();
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public partial class AssetBundleRequest : AsyncOperation
    {
        public Object asset => null;
    }
}
