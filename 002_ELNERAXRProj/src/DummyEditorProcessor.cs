/*
 * For the editor context, sorts each direct child of a Dummy: children that are one of its six
 * handle transforms are passed to EditorProcessorUtils.DisableChildrenHierarchy, and every other
 * child is passed to DisableHierarchy.
 */
using System.Linq;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class DummyEditorProcessor : ObjectProcessor<Dummy>
    {
        public override XRSceneContext Context => XRSceneContext.Editor;

        protected override void Internal_Process(Dummy dummy)
        {
            var dummyTransform = dummy.transform;
            // Holds the transform of each named node, so the loop below compares children against
            // transforms rather than components.
            var handles = GetHandles(dummy.Body, dummy.LeftFoot, dummy.LeftHand, dummy.LookAt, dummy.RightFoot, dummy.RightHand);

            for (var i = 0; i < dummyTransform.childCount; i++)
            {
                var child = dummyTransform.GetChild(i);

                // Only direct children of the dummy are tested, so a handle nested deeper is never
                // matched here.
                if (handles.Contains(child))
                    EditorProcessorUtils.DisableChildrenHierarchy(child);
                else
                    child.DisableHierarchy();
            }
        }

        private Transform[] GetHandles(params Component[] nodes)
            => nodes.Select(n => n.transform).ToArray();
    }
}
