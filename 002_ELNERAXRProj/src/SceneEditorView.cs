/*
 * Base editor view with empty hooks for selection changes and for project load or unload.
 * Subclasses override them, and the view shows on scene load by default.
 */
using System.Collections.Generic;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj {

    public abstract class SceneEditorView : EditorView {

        public virtual bool ShowOnLoadScene => true;

        public virtual void SelectionChanged(IReadOnlyList<Transform> selection) { }

        public virtual void ProjectLoaded(XRScene rootScene) {}

        public virtual void ProjectUnloaded(XRScene rootScene) {}
    }

}
