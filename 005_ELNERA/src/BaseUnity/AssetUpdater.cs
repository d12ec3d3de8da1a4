using Cysharp.Threading.Tasks;

namespace ELNERA.BaseUnity
{
    public abstract class AssetUpdater
    {
        /// <summary>
        /// Update the <see cref="AssetMetadata"/> for the older version assets
        /// </summary>
        /// <param name="meta"></param>
        public virtual void UpdateMeta(AssetMetadata meta)
        {
            // Overrides must keep this increment, because Import loops until SerializedVersion
            // reaches the importer version.
            meta.SerializedVersion++;
        }

        /// <summary>
        /// Create a new <see cref="IFileReader"/> to be the Unpacker reader for the new version
        /// </summary>
        /// <param name="reader">Latest reader</param>
        /// <returns>new reader</returns>
        public virtual IFileReader UpdateData(IFileReader reader)
        {
            // The default keeps the same reader, for steps that change only metadata.
            return reader;
        }
    }
}
