using System;
using ELNERA.XRProjBase;

namespace XRProj.Project
{
    /// <summary>
    /// The meta entry of a project file (meta.json): id, name and date of change.
    /// </summary>
    public class XRProjectMeta
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DateTime DateModified { get; set; }

        public XRProjectMeta()
        {
        }

        public XRProjectMeta(IXRProjectMeta meta)
        {
            Id = meta.Id;
            Name = meta.Name;
            DateModified = meta.DateModified;
        }
    }
}
