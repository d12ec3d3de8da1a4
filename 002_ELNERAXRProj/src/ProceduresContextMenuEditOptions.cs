/*
 * Fills the edit menu with Rename and Delete, gated by CanRenameTrack and CanDeleteSelection on
 * ProceduresUIManager.
 */
using Zenject;

namespace ELNERA.XRProj
{
    public class ProceduresContextMenuEditOptions : ContextMenuBuilder
    {
        [Inject] private ProceduresUIManager _manager;
        
        public override void AddOptions()
        {
            AddOption("Rename", _manager.RenameTrack, _manager.CanRenameTrack, true);
            AddOption("Delete", _manager.DeleteSelection, _manager.CanDeleteSelection, true);
        }
    }
}
