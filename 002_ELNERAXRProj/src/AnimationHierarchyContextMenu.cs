/*
 * Registers two hierarchy context menus, one for XRAnimation items and one for XRProcedure items,
 * each binding the shared timeline menu base to its own view and player type. Both hand their
 * injected view, dispose service and scene manager straight to the base, which holds all the
 * behaviour.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    
    [HierarchyContextMenuTarget(typeof(XRAnimation), order: -2)]
    public class AnimationHierarchyContextMenu : TimelineHierarchyContextMenuBase<AnimationsView, IAnimationPlayer, XRAnimation>
    {
        public AnimationHierarchyContextMenu(
            AnimationsView view,
            IDisposeableService disposeableService,
            EditorSceneManager sceneManager) : base(view, disposeableService, sceneManager)
        {
        }
    }
    
    [HierarchyContextMenuTarget(typeof(XRProcedure), order: -2)]
    public class ProcedureHierarchyContextMenu : TimelineHierarchyContextMenuBase<ProceduresView, IProceduresPlayer, XRProcedure>
    {
        public ProcedureHierarchyContextMenu(
            ProceduresView view,
            IDisposeableService disposeableService,
            EditorSceneManager sceneManager) : base(view, disposeableService, sceneManager)
        {
        }
    }
}
