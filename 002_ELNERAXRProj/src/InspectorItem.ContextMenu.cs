using ELNERA.XRPlatform;
using UnityEngine;

namespace ELNERA.XRProj
{
    public partial class InspectorItem
    {
        /// <summary>
        /// Opens the shared context menu with the component's actions: copy its values, paste
        /// copied values into it, and remove it. Each action is offered only when it can be done.
        /// </summary>
        public void ShowContextMenu(Vector3 position, bool screenPosition)
        {
            var menu = ContextMenuPanel.Instance;
            // Hiding clears the previous menu's items.
            menu.Hide();
            menu.AddNewItem("CopyComponent", null, this.CopyComponent, this.CanCopyComponent);
            menu.AddNewItem("PasteComponent", null, OnPasteComponent.Invoke, this.CanPasteComponent);
            menu.AddNewItem("RemoveComponent", null, OnTryRemoveComponent.Invoke, this.CanRemoveComponent);
            menu.Show(position, screenPosition);
        }
    }
}
