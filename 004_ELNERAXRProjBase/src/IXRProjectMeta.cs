using System;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// What identifies a project file: its id, name, date of change and file extension.
    /// </summary>
    public interface IXRProjectMeta
    {
        string Id { get; }
        string Name { get; }
        DateTime DateModified { get; }
        string Extension { get; }
    }
}
