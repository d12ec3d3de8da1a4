/*
 * Abstract base for one row of a library list, showing a preview image, an editable name, its
 * tags, a context-menu button and a progress panel for long operations. Awake wires the UI
 * callbacks and forwards the row's pointer and drag events to public UnityEvents. ItemSetup
 * refreshes the display and subscribes to tag changes, and Dispose undoes both and resets the row.
 * Tag membership lives in the shared TagsCollection, keyed by this item's Id, which is how the row
 * acts as an ITagSelector for the tag window.
 */
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ELNERA.XRPlatform;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public abstract class LibraryListItem<TData> : ListViewItem<string, TData>, ITagSelector
    {
        [SerializeField]
        private RawImage _previewImage;

        [SerializeField]
        private UITextRenamer _nameText;

        [SerializeField]
        private Button _menuButton;
        
        [Header("Tags")]
        [SerializeField]
        private TagMarkView _tagsPanel;

        [Header("Operations")]
        [SerializeField]
        private GameObject _operationPanel;
        [SerializeField]
        private TextMeshProUGUI _operationDescriptionText;
        [SerializeField]
        private Slider _operationProgressSlider;

        [Inject]
        private LibraryBulkActions _bulkActions;

        [Inject]
        private ITagSelectorWindow _tagSelectorWindow;

        /// <summary>
        /// Fetched from this GameObject in Awake; MarkSelected depends on it being present.
        /// </summary>
        private DraggableObject _draggableObject;

        protected abstract bool UseContextMenu { get; }

        public abstract bool CanRename();
        public abstract string GetName();
        protected abstract Texture2D GetPreview();
        public abstract bool CanDelete();

        public LibraryTagCollection TagsCollection { get; set; }

        public bool IsSelected { get; private set; }

        protected virtual void Awake()
        {
            // Awake needs a DraggableObject on this object and an EventTrigger on it or a child,
            // or later calls fail with null references.
            _draggableObject = GetComponent<DraggableObject>();
            _nameText.OnEdit.AddListener(DoRename);
            _menuButton.onClick.AddListener(BuildMenu);
            _menuButton.gameObject.SetActive(UseContextMenu);

            _operationPanel.SetActive(false);
            _operationProgressSlider.minValue = 0f;
            _operationProgressSlider.maxValue = 1f;

            // Entries are appended, so triggers set in the inspector stay, and subscribers listen
            // on the UnityEvent properties instead of the EventTrigger.
            var trigger = GetComponentInChildren<EventTrigger>();

            var downEntry = new EventTrigger.Entry() { eventID = EventTriggerType.PointerDown };

            downEntry.callback.AddListener(_ => { OnPointerDown.Invoke(); });
            var upEntry = new EventTrigger.Entry() { eventID = EventTriggerType.PointerUp };
            upEntry.callback.AddListener(_ => { OnPointerUp.Invoke(); });
            
            var dragEntry = new EventTrigger.Entry() { eventID = EventTriggerType.BeginDrag };
            dragEntry.callback.AddListener(_ => { OnBeginDrag.Invoke(); });

            trigger.triggers.Add(downEntry);
            trigger.triggers.Add(upEntry);
            trigger.triggers.Add(dragEntry);
        }

        public void PopRename() => _nameText.PopRename();

        private void DoRename(string oldName, string newName) => OnRename(newName);

        private void BuildMenu()
        {
            // Raises OnSelected before building the menu, so selection listeners run before the
            // options are gathered.
            if (!IsSelected)
                OnSelected?.Invoke();

            var panel = SingletonBehaviour<ContextMenuPanel>.Instance;
            // Options depend on the concrete subclass's runtime type, not on TData.
            _bulkActions.GetMenuOptions(GetType(), panel);
            panel.Show(_menuButton.transform.position);
        }

        protected override void ItemSetup(TData data)
        {
            Refresh();
            // TagsCollection must be assigned before ItemSetup; Dispose removes this handler, so
            // each setup should be paired with one Dispose or SetColorTag runs twice per change.
            TagsCollection.OnChangedTags += SetColorTag;
        }

        public void Refresh()
        {
            SetPreview(GetPreview());
            var name = GetName();
            // The label and the GameObject both get the same name.
            _nameText.Text = transform.name = name;
            _previewImage.FixAspectRatio();
            SetColorTag();
        }

        public void BeginOperation(string descriptionCode)
        {
            _operationPanel.SetActive(true);
            // The menu stays hidden while an operation runs; CompleteOperation restores it
            // according to UseContextMenu.
            _menuButton.gameObject.SetActive(false);
            _operationDescriptionText.SetLocalizedText(descriptionCode);
            // Resets without firing onValueChanged; the 0 to 1 range from Awake means a progress
            // of 0.5 shows half full.
            _operationProgressSlider.SetValueWithoutNotify(0f);
        }

        public void UpdateOperationProgress(float progress) =>
            _operationProgressSlider.SetValueWithoutNotify(progress);

        public void CompleteOperation()
        {
            _operationPanel.SetActive(false);
            _menuButton.gameObject.SetActive(UseContextMenu);
        }

        protected void SetPreview(Texture2D preview)
        {
            _previewImage.texture = preview;
        }

        /// <summary>
        /// Unity calls this when the rect size changes; the aspect is refit only once a texture
        /// exists.
        /// </summary>
        private void OnRectTransformDimensionsChange()
        {
            if (_previewImage.texture != null)
                _previewImage.FixAspectRatio();
        }

        public override void Dispose()
        {
            base.Dispose();
            OnSelected.RemoveAllListeners();
            OnPointerDown.RemoveAllListeners();
            OnPointerUp.RemoveAllListeners();
            OnBeginDrag.RemoveAllListeners();
            TagsCollection.OnChangedTags -= SetColorTag;

            // Also hides any progress panel and clears the selection and hover lock, so no
            // operation or highlight state is left on the row.
            CompleteOperation();
            MarkSelected(false);
        }

        public void MarkSelected(bool state)
        {
            IsSelected = state;
            // Locking the hover state keeps the highlight while selected.
            _draggableObject.LockHoverState = state;
            _draggableObject.HoverImage.enabled = state;
        }

        /// <summary>
        /// Public entry into the overridable hook; the base hook does nothing.
        /// </summary>
        public void Delete() => Internal_Delete();

        protected virtual void Internal_Delete()
        {
        }

        protected virtual void OnRename(string newName)
        {
        }

        public UnityEvent OnPointerDown { get; } = new UnityEvent();
        public UnityEvent OnPointerUp { get; } = new UnityEvent();
        public UnityEvent OnBeginDrag { get; } = new UnityEvent();
        public UnityEvent OnSelected { get; } = new UnityEvent();

        public void OpenTags()
        {
            _tagSelectorWindow.Show("{Text.SelectTags}", TagsCollection, this);
        }

        private void SetColorTag()
        {
            // Keeps only the collection's tags this item carries, then rebuilds the tag panel from
            // them.
            _tagsPanel.Setup(TagsCollection.Tags.Where(IsTagSelected).ToList());
        }

        public bool IsTagSelected(TagObject tag)
        {
            // Selection is stored in the shared collection by item Id and tag Id, not in the row.
            return TagsCollection.IsItemSelected(Id, tag.Id);
        }

        public void SetTagSelected(TagObject tag, bool selected)
        {
            TagsCollection.SelectItem(Id, tag, selected);
            // Redraws the tag panel right away so the change shows at once.
            SetColorTag();
        }
    }
}
