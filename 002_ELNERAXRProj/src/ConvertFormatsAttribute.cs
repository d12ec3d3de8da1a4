using System;

namespace ELNERA.XRProj
{
    /// <summary>
    /// The file extensions (with their dot, as ".step") that a ModelConverter converts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ConvertFormatsAttribute : Attribute
    {
        public string[] Formats { get; }

        public ConvertFormatsAttribute(string[] formats)
        {
            Formats = formats;
        }
    }
}
