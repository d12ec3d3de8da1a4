/*
 * For the editor, ties each model part to DontDeleteWithoutRoot for XRModel and adds
 * XRModelPartHierarchyItem, which confines its reparenting to its prefab.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public class XRModelPartEditorProcessor : ObjectProcessor<XRModelPart>
    {
        public override XRSceneContext Context => XRSceneContext.Editor;

        protected override void Internal_Process(XRModelPart component)
        {
            DontDeleteWithoutRoot.AddTo<XRModel>(component.transform);
            component.AddComponent<XRModelPartHierarchyItem>();
        }

        public override int Order => -1;
    }
}
