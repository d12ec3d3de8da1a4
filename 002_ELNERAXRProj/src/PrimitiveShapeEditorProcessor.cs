/*
 * For the editor context, applies DisableHierarchy to each child of a primitive shape and leaves
 * the shape itself as it is.
 */
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class PrimitiveShapeEditorProcessor : ObjectProcessor<PrimitiveShape>
    {
        public override XRSceneContext Context => XRSceneContext.Editor;

        protected override void Internal_Process(PrimitiveShape primitive)
        {
            EditorProcessorUtils.DisableChildrenHierarchy(primitive.transform);
        }
    }
}
