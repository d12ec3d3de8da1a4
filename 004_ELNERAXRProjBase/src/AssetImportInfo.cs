/*
 * Pairs a reader for one asset's content with that asset's parsed metadata.
 */
using ELNERA.BaseUnity;

namespace ELNERA.XRProjBase
{
    public struct AssetImportInfo
    {
        public IFileReader  Reader { get; }
        public AssetMetadata Meta  { get; }

        public AssetImportInfo(IFileReader reader, AssetMetadata meta)
        {
            Reader = reader;
            Meta   = meta;
        }
    }
}
