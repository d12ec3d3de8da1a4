using System;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Names the folder of the scene hierarchy that new nodes of a type are placed in; Order
    /// places the folder among its siblings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class DefaultFolderAttribute : Attribute
    {
        public string FolderPath { get; }
        public int Order { get; set; }

        public DefaultFolderAttribute(string path)
        {
            FolderPath = path;
        }
    }
}
