/*
 * Editor processor for live image objects whose processing step does nothing.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class LiveImageEditorProcessor : EditorObjectProcessor<LiveImageObject>
    {
        protected override void Internal_Process(LiveImageObject obj)
        {

        }
    }
}
