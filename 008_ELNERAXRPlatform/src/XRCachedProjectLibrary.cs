using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using ELNERA.XRProjBase;

namespace ELNERA.XRPlatform
{
    /// <summary>
    /// Library which saves to disk and reads from it
    /// </summary>
    public class XRCachedProjectLibrary : XRProjectLibrary
    {

        private const string FOLDER_NAME = "Scenes";

        private string StoreFolder { get; set; }

        protected override void Awake()
        {
            // Base setup runs first, before the folder is read and existing files are registered.
            base.Awake();
            StoreFolder = BaseUnity.FileUtils.GetLocalFolder(FOLDER_NAME);//get local app folder
            // Every file already in the folder is registered, whatever its extension; subfolders
            // are not scanned.
            var files = Directory.GetFiles(StoreFolder);//List files on saved folder
            foreach (var f in files)
            {
                AddLocalFile(CreateFile(f));
            }
        }

        protected override XRFileProject CreateFile(string id, string extension, byte[] content)
        {
            // Path is id plus "." plus extension, so id "a1" with extension "zip" gives "a1.zip".
            var newFile = GetLocalPath(id, extension);//WriteIntoPath on local app folder
            // Overwrites any existing file with the same id and extension.
            File.WriteAllBytes(newFile, content);
            return CreateFile(newFile);
        }

        private XRFileProject CreateFile(string path)
        {
            return new PhysicalXRFileProject(path);
        }

        protected string GetLocalPath(string id, string extension)
        {
            return Path.Combine(StoreFolder, id + "." + extension);
        }
    }
}
