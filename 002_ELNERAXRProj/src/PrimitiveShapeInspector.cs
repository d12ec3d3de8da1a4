/*
 * Shows a PrimitiveShape's type as a PrimitiveType dropdown and tidies up around a change of
 * shape.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj {

    [InspectorFor(typeof(PrimitiveShape))]
    public class PrimitiveShapeInspector : AutoInspector<PrimitiveShape> {

        protected override void Internal_Build() {

            AddProperty<EnumProperty>("Type", GetShape, SetShape).PropertyType = typeof(PrimitiveType);
        }

        private void SetShape(object instance, object shape) {
            var comp = Cast(instance);
            // The old renderer leaves the outline feature before Shape is changed; after the
            // change, the transform's child hierarchy is disabled.
            OutlineRenderFeature.RemoveRenderer(comp.Renderer);

            comp.Shape = (PrimitiveType)shape;
            comp.transform.DisableChildrenHierarchy();
        }

        private object GetShape(object instance) => Cast(instance).Shape;
    }
}
