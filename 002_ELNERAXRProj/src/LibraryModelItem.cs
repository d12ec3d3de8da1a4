/*
 * Represents one imported 3D model in the model list. The displayed name is the data's name plus
 * its original extension, and the preview comes straight from the data. Rename and delete are
 * always allowed and are passed to the ModelLibraryManager by the item's Id, followed by a refresh
 * after a rename.
 */
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Model item which handles interaction with a LibraryModelData instance, like renaming or selection.
    /// </summary>
    public class LibraryModelItem : LibraryListItem<LibraryModelData>
    {
        [Inject] private ModelLibraryManager _manager;

        /// <inheritdoc />
        public override bool CanRename()
        {
            return true;
        }

        /// <inheritdoc />
        public override bool CanDelete()
        {
            return true;
        }

        protected override bool UseContextMenu => true;

        /// <inheritdoc />
        public override string GetName()
        {
            // E.g. Name "chair" and OriginalExtension ".fbx" display as "chair.fbx".
            return Data.Name + Data.OriginalExtension;
        }

        protected override Texture2D GetPreview()
        {
            return Data.Preview;
        }

        /// <inheritdoc />
        protected override void Internal_Delete()
        {
            _manager.RemoveFile(Id);
        }

        /// <inheritdoc />
        protected override void OnRename(string newName)
        {
            _manager.RenameFile(Id, newName);
            Refresh();
        }
    }
}
