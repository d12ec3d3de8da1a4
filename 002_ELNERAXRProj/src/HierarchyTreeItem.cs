/*
 * A row of the hierarchy tree bound to one Transform. Every frame it copies the Transform's name
 * into its label and dims the label and icon to HiddenAlpha while the object is inactive in the
 * hierarchy. A rename typed into the label is written back to the Transform and announced with a
 * HierarchyTransformRenamedEvent.
 */
using Battlehub.UIControls;
using ELNERA.Localization;
using ELNERA.XRPlatform;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class HierarchyTreeItem : VirtualizingTreeViewItem
    {
        public float HiddenAlpha = 0.5f;
        public UITextRenamer RenameField;

        [SerializeField] private Image _iconImage;
        [CanBeNull] public Sprite Icon => _iconImage.sprite;

        [Inject] private IEventSystem _eventSystem;

        public Transform Target { get; private set; }

        protected override void AwakeOverride()
        {
            base.AwakeOverride();

            // The icon stays hidden until Setup supplies one.
            Internal_SetIcon(null);
            RenameField.OnEdit.AddListener(TargetRenamed);
        }

        private void Update()
        {
            if (Target == null)
                return;

            // An object that is active in the hierarchy gets alpha 1. One under an inactive parent
            // gets HiddenAlpha, 0.5 by default.
            float targetAlpha = Target.gameObject.activeInHierarchy ? 1.0f : HiddenAlpha;
            var current = RenameField.LabelText.color;
            current.a = targetAlpha;
            // The icon takes the label's whole color, including its tint.
            _iconImage.color = current;
            RenameField.LabelText.color = current;

            // Names changed elsewhere show up in the row on the next frame.
            if (Target.name != RenameField.Text)
                RenameField.Text = Target.name;
        }

        public void Setup(Transform target, [CanBeNull] Sprite icon)
        {
            Target = target;
            RenameField.Text = target.name;
            Internal_SetIcon(icon);
        }

        private void TargetRenamed(string oldName, string newName)
        {
            // The Transform is renamed before the event is raised, so listeners see the new name
            // on it; the event also carries the old one.
            Target.name = newName;
            _eventSystem.Invoke(new HierarchyTransformRenamedEvent(Target, oldName, newName));
        }

        public void PopRename()
        {
            RenameField.SetEdit(true);
        }

        private void Internal_SetIcon([CanBeNull] Sprite icon)
        {
            _iconImage.sprite = icon;
            // The icon's object is hidden when no sprite is set.
            _iconImage.gameObject.SetActive(icon != null);
        }
    }

    public struct HierarchyTransformRenamedEvent : IEvent
    {
        public Transform Transform { get; }

        public string OldName { get; }
        public string NewName { get; }

        public HierarchyTransformRenamedEvent(Transform transform, string oldName, string newName)
        {
            Transform = transform;
            NewName = newName;
            OldName = oldName;
        }
    }
}
