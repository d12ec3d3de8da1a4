/*
 * Stores one layout template file per ProjectLayout value; Set records the file together with a
 * path, and Delete removes the entry for that layout.
 */
using ELNERA.XRProjBase;
using ELNERA.XRProjBase.Layout;

namespace ELNERA.XRProj
{
    public interface IProjectTemplateSettings {
        ILayoutTemplateFile Get(ProjectLayout layout);
        void Set(ProjectLayout layout, ILayoutTemplateFile file, string path);
        void Delete(ProjectLayout layout);
    }
}
