/*
 * Fills the create menu with actions on ProceduresUIManager. NewProcedure passes null as its
 * condition, while Task and Step are gated by CanCreateTask and CanCreateStep. StaticStep reuses
 * Step's check.
 */
using Zenject;

namespace ELNERA.XRProj
{
    public class ProceduresContextMenuCreateOptions : ContextMenuBuilder
    {
        [Inject] private ProceduresUIManager _manager;
        
        public override void AddOptions()
        {
            AddOption("NewProcedure", _manager.CreateProcedure, null, true);
            AddOption("Task", _manager.CreateTask, _manager.CanCreateTask, true);
            AddOption("Step", _manager.CreateStep, _manager.CanCreateStep, true);
            AddOption("StaticStep", _manager.CreateStaticStep, _manager.CanCreateStep, true);
        }
    }
}
