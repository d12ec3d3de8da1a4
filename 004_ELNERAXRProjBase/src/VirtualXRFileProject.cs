/*
 * XR file project held in memory as the bytes of its zip.
 */
using System.IO;

namespace ELNERA.XRProjBase
{
    public class VirtualXRFileProject : XRFileProject
    {
        private readonly byte[] _content;

        public VirtualXRFileProject(byte[] content)
        {
            _content = content;
            // _content must be set before LoadMeta, because LoadMeta reads through GetReadStream.
            LoadMeta();
        }
        
        public override Stream GetReadStream()
        {
            return new MemoryStream(_content);
        }
    }
}
