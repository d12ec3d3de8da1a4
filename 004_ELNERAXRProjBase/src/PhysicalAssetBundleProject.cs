/*
 * Asset-bundle project read from a file path; the constructor stores the path before LoadMeta,
 * which opens the file.
 */
using System.IO;

namespace ELNERA.XRProjBase
{
    public class PhysicalAssetBundleProject : AssetBundleProject
    {
        public string Path { get; }

        public PhysicalAssetBundleProject(string path)
        {
            Path = path;
            LoadMeta();
        }

        protected override Stream GetStream()
        {
            return File.OpenRead(Path);
        }
    }
}
