/*
 * Gives DuplicateItem to every library object in the editor except cut planes.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class LibraryObjectEditorProcessor : EditorObjectProcessor<LibraryObject>
    {
        protected override void Internal_Process(LibraryObject component)
        {
            if (component is not CutPlane)
                component.AddComponent<DuplicateItem>();
        }
    }
}
