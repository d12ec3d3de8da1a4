using Cysharp.Threading.Tasks;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Importer typed by the asset it makes; the reader it imports from is the one left by the
    /// updater chain.
    /// </summary>
    public abstract class AssetImporter<TAsset> : AssetImporter where TAsset : IXRAsset
    {
        protected AssetImporter(IFileReader reader, AssetMetadata meta) : base(reader, meta)
        {
        }

        protected sealed override async UniTask<IXRAsset> Internal_Import()
        {
            return await Internal_Import(Reader);
        }

        protected abstract UniTask<TAsset> Internal_Import(IFileReader reader);
    }
}
