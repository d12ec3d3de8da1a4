/*
 * Asset-bundle project held in a byte array; the array is stored before LoadMeta, and each stream
 * is a new MemoryStream over it.
 */
using System.IO;

namespace ELNERA.XRProjBase
{
    public class VirtualAssetBundleProject : AssetBundleProject
    {
        private readonly byte[] _content;

        public VirtualAssetBundleProject(byte[] content)
        {
            _content = content;
            LoadMeta();
        }
        
        protected override Stream GetStream()
        {
            return new MemoryStream(_content);
        }
    }
}
