/*
 * Handles serialization objects that are prefab instances. It adds KeepInsidePrefab, and also
 * DontDeleteSelf unless the instance data is the root. Each component is added only if it is not
 * already there.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using ELNERA.XRSerializer;

namespace ELNERA.XRProj
{
    public class SerializationObjectEditorProcessor : ObjectProcessor<SerializationObject>
    {
        public override XRSceneContext Context => XRSceneContext.Editor;

        protected override void Internal_Process(SerializationObject component)
        {
            // Objects that are not instances are left as they are.
            if (!component.IsInstance(out var data))
                return;

            if (!component.transform.TryGetComponent(out KeepInsidePrefab _))
                component.AddComponent<KeepInsidePrefab>();

            if (!component.transform.TryGetComponent(out DontDeleteSelf _) && !data.IsRoot())
                component.AddComponent<DontDeleteSelf>();
        }
    }
}
