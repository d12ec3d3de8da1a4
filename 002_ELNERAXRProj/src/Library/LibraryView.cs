/*
 * An editor view with id "Library" whose tab is selected again whenever the editor scene unloads.
 */
using ELNERA.XRProj.Events;

namespace ELNERA.XRProj.Library
{
    public class LibraryView : EditorView
    {
        public override string Id => "Library";

        protected override void Awake()
        {
            EventSystem.AddListener<EditorSceneUnloadedEvent>(_ => Tab.Select());
        }
    }
}
