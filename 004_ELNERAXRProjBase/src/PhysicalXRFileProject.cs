/*
 * XR file project stored on disk. The parameterless constructor creates fresh metadata named
 * "NewXRProject" without reading any file. The path constructor reads the metadata from that file.
 */
using System.IO;

namespace ELNERA.XRProjBase
{
    public class PhysicalXRFileProject : XRFileProject
    {
        private string _path;

        public string Path
        {
            get => _path;
            set => _path = value;
        }

        public PhysicalXRFileProject()
        {
            CreateMeta("NewXRProject");
        }

        public PhysicalXRFileProject(string path)
        {
            _path = path;
            // _path is assigned first because LoadMeta reads through GetReadStream.
            LoadMeta();
        }

        public override Stream GetReadStream()
        {
            return File.OpenRead(_path);
        }
    }
}
