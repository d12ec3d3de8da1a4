/*
 * Base for editor-context processors of any Component type. It supplies the Editor context and a
 * helper that applies DisableHierarchy to each direct child.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public abstract class EditorObjectProcessor<T> : ObjectProcessor<T> where T : Component
    {
        public override XRSceneContext Context => XRSceneContext.Editor;

        protected void DisableChildrenHierarchy(Transform t)
        {
            for (var i = 0; i < t.childCount; i++)
                t.GetChild(i).DisableHierarchy();
        }
    }
}
