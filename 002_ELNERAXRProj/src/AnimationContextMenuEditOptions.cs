/*
 * Builds the edit menu for animation tracks by pairing each AnimationUIManager action with its own
 * enable check, with the two target entries under a Target submenu.
 */
using Zenject;

namespace ELNERA.XRProj
{
    public class AnimationContextMenuEditOptions : ContextMenuBuilder
    {
        [Inject] private AnimationUIManager _dataManager;

        public override void AddOptions()
        {
            AddOption("Rename", _dataManager.RenameTrack, _dataManager.CanRenameTrack);
            AddOption("Copy", _dataManager.CopySelection, _dataManager.CanCopySelection);
            AddOption("Paste", _dataManager.PasteSelection, _dataManager.CanPasteSelection);
            AddOption("Duplicate", _dataManager.DuplicateSelection, _dataManager.CanDuplicateSelection);
            AddOption("Delete", _dataManager.TryDelete, _dataManager.CanDeleteSelection);
            AddOption("Invert", _dataManager.InvertSelectedTarget, _dataManager.CanInvertSelectedTarget);
            // The slash in the label makes Target a submenu that holds both of these entries.
            AddOption("Target/UseSelected", _dataManager.UseSelection, _dataManager.CanUseSelection);
            AddOption("Target/Choose", _dataManager.ChooseTarget, _dataManager.CanChooseTarget);
        }
    }
}
