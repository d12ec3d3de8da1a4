/*
 * Shows a timeline node's name in an editable label, writes edits back to the node, and acts as
 * the custom undo source for the label's input. OnInit wires the label, Update keeps it in step
 * with renames made elsewhere, and Dispose unwires it. StoreCurrentValue must run before SaveUndo
 * so that the returned delegate has the name from before the edit to restore.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.XRProj
{
    public class TrackGroupDrawer : TrackViewDrawer, ICustomPropertyUndo
    {
        [TypeSelector(typeof(TimelineNode), true)] [SerializeField]
        private string _typeName;
        
        public UITextRenamer NameText;

        private System.Type _componentType;
        private string _storedName;
        
        [CanBeNull]
        public override System.Type ComponentType
        {
            get
            {
                // Cached after the first successful lookup; a name that does not resolve gives
                // null and is looked up again on every access.
                return _componentType ?? (_componentType = System.Type.GetType(_typeName));
            }
        }

        public override void OnInit(TimelineNode node)
        {
            NameText.Text = node.name;
            NameText.EditInput.CustomUndo = this;
            NameText.OnEdit.AddListener(OnEdit);
        }

        private void OnEdit(string oldName, string newName)
        {
            Target.name = newName;
        }

        private void Update()
        {
            // Checked every frame, so renames done through undo or other code also show up in the
            // label.
            if (Target != null && Target.name != NameText.Text)
            {
                NameText.Text = Target.name;
            }
        }

        public override void Dispose()
        {
            NameText.OnEdit.RemoveListener(OnEdit);
            NameText.SetEdit(false);
            NameText.EditInput.CustomUndo = null;
            _storedName = null;
        }

        private static bool ValidateComponentType(string typeName)
        {
            // True only for a non-blank name that Type.GetType can resolve.
            return !string.IsNullOrWhiteSpace(typeName) && System.Type.GetType(typeName) != null;
        }
        
        public void StoreCurrentValue()
        {
            if (Target != null)
            {
                _storedName = Target.name;
            }
        }

        public CustomUndoActionDelegate SaveUndo()
        {
            // The new text, the old name and the target are captured now, so the delegate still
            // renames the right node after this drawer's Target has changed.
            string newText = NameText.EditInput.Value;
            string oldText = _storedName;
            TimelineNode targetComponent = Target;

            void ChangeTrackGroupId(UndoTask task)
            {
                switch (task)
                {
                    case UndoTask.Do: SetComponentName(newText);
                        break;
                    // Any task other than Do restores the old name.
                    default: SetComponentName(oldText);
                        break;

                }
            }

            void SetComponentName(string newName)
            {
                targetComponent.name = newName;
                // The label is updated only if this drawer still shows the node that was renamed.
                if (Target == targetComponent)
                {
                    NameText.Text = newName;
                }
            }

            return ChangeTrackGroupId;
        }
    }
}
