/*
 * Inspector for trigger objects that exposes Center and Size as vector properties. Each
 * LateUpdate, after the base work, it outlines every inspected instance as a semi-transparent
 * green wire box.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    [InspectorFor(typeof(TriggerObject))]
    public class TriggerObjectInspector : AutoInspector<TriggerObject>
    {
        [SerializeField] private Color _lineColor = new(0.4f, 1f, 0.1f, 0.8f);

        protected override void Internal_Build()
        {
            AddProperty<Vector3Property>("Center");
            AddProperty<Vector3Property>("Size");
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            DrawBox();
        }

        private void DrawBox()
        {
            // Half of Size is passed, so each box spans the full Size around Center in that
            // instance's local space.
            IterateInstances(t =>
                XRGizmos.DrawWireBox(t.transform, t.Center, t.Size * 0.5f, _lineColor));
        }
    }
}
