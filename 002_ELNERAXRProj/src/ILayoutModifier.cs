/*
 * Edits one project's layout template. It builds an ILayoutTemplateFile from raw bytes, gets and
 * sets the current file, and exposes the name label and layout enum properties tied to a
 * PhysicalXRFileProject, along with the layout's name and extension.
 */
using ELNERA.XRProjBase;
using ELNERA.XRProjBase.Layout;

namespace ELNERA.XRProj
{
    public interface ILayoutModifier
    {
        ILayoutTemplateFile BuildFile(byte[] bytes);

        ILayoutTemplateFile Get();

        void Set(ILayoutTemplateFile file);

        PhysicalXRFileProject Project { get; set; }

        string LayoutName { get; }

        string LayoutExtension { get; }

        LabelProperty NameProperty { get; set; }

        EnumProperty LayoutProperty { get; set; }

        ProjectLayout Layout { get; }

        void UpdateName();
    }
}
