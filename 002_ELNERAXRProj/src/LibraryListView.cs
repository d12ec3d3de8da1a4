using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ELNERA.XRProjBase;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Generalized library list view that handles filtering and selection of items by tags.
    /// <typeparamref name="TData"/> defines the data type used for the items. <typeparamref name="TSortKey"/> is the key type
    /// used for sorting. <typeparamref name="TItem"/> is the item prefab type.
    /// </summary>
    [DefaultExecutionOrder(5)]
    public abstract class LibraryListView<TData, TItem, TSortKey> : DiListView<string, TData, TItem>, ITagSelector
        where TItem : LibraryListItem<TData>
        where TSortKey : IConvertible
    {
        /// <summary>
        /// The dropdown index is cast straight to TSortKey, so option order must match the enum's
        /// values starting at zero.
        /// </summary>
        [SerializeField] private TMP_Dropdown _sortDropdown;
        [SerializeField] private Toggle       _sortReverseToggle;

        [SerializeField] private TMP_InputField _searchInput;
        [SerializeField] private Button         _tagButton;
        [SerializeField] private Sprite         _tagUsageSprite;

        [Inject] private ELNERA.XRProjBase.IDialogBox _dialogBox;

        [Inject] protected LibraryBulkActions  _bulkActions;
        [Inject] protected ILibraryIconService _iconService;
        [Inject] private   ITagSelectorWindow  _tagSelectorWindow;

        /// <summary>
        /// Anchor for shift-range selection; cleared when the anchor is ctrl-deselected so the
        /// range then starts from the first selected item.
        /// </summary>
        [CanBeNull] private TItem _lastSingleSelectedItem;

        private readonly List<TItem>    _selectedItems = new();
        private readonly HashSet<string> _selectedTags = new();
        private          LibraryTagCollection _collection;

        private Image  _tagImage;
        private Sprite _defaultTagSprite;
        private Image  _tagUsageIndicator;

        /// <summary>
        /// Set on pointer down and cleared when a drag begins, so a drag over already selected
        /// items keeps the whole selection.
        /// </summary>
        private bool _usePointerUp;

        /// <summary>
        /// Abstract mapping for data id to tag collection ids.
        /// </summary>
        /// <param name="data">The data to get the id for.</param>
        protected abstract string GetId(TData data);

        /// <summary>
        /// Tag collection name to use for tag data separation.
        /// </summary>
        public abstract string TagCollectionName { get; }

        /// <summary>
        /// Preference keys use the concrete type name, so media and model lists keep separate sort,
        /// order and tag choices.
        /// </summary>
        private string SortPrefKey => $"{GetType().Name}.SortKey";

        private string OrderPrefKey => $"{GetType().Name}.OrderKey";

        private string SelectedTagsKey => $"{GetType().Name}.Tags";

        /// <summary>
        /// List of selected library items.
        /// </summary>
        public IReadOnlyList<TItem> SelectedItems => _selectedItems;

        /// <summary>
        /// The tag collection used for tagging items in the library.
        /// </summary>
        protected LibraryTagCollection TagCollection => _collection ??= new LibraryTagCollection(TagCollectionName);

        protected override void Awake()
        {
            base.Awake();

            _tagImage           = (Image) _tagButton.targetGraphic;
            _tagUsageIndicator  = _tagImage.GetComponentInChildrenNonRecursive<Image>();
            _defaultTagSprite   = _tagImage.sprite;

            _sortDropdown.onValueChanged.AddListener(SortingMethodChanged);

            // Options must be filled before the stored index is applied; the listener is added
            // first but not fired because the value is set without notify.
            _sortDropdown.SetEnumOptions<TSortKey>();
            _sortDropdown.SetValueWithoutNotify(PlayerPrefs.GetInt(SortPrefKey, 0));

            // Listener is attached after the stored value is set so restoring the toggle does not
            // write the preference back.
            _sortReverseToggle.SetIsOnWithoutNotify(PlayerPrefs.GetInt(OrderPrefKey, 0) == 1);
            _sortReverseToggle.onValueChanged.AddListener(SortingOrderChanged);

            _searchInput.onValueChanged.AddListener(FilterItems);
            _tagButton.onClick.AddListener(OpenTag);
        }

        /// <summary>
        /// Adds provided data to the library. A basic view instance for the data item will be created with basic visual
        /// features like the tag list and name rename. It will also be added to the existing collection.
        /// </summary>
        /// <param name="data">The data to add as item.</param>
        /// <returns>A reference to the generated view item.</returns>
        public TItem AddItem(TData data)
            => AddItem(GetId(data), data);

        /// <summary>
        /// Removes the item with the given data from the library view by matching its mapped unique id.
        /// </summary>
        /// <param name="data">The item data to remove.</param>
        public void RemoveItem(TData data)
            => RemoveItem(GetId(data));

        protected virtual void Start()
        {
            var iconTags   = _iconService.GetNamedIcon("Tags");
            var iconRename = _iconService.GetNamedIcon("Rename");
            var iconDelete = _iconService.GetNamedIcon("Delete");

            // The builder reads a fresh copy of the selection each time, so actions see the
            // selection at the moment they run.
            _bulkActions.GetBuilder<TItem>(() => _selectedItems.ToArray())
                .AddSingle("Rename", iconRename, item => item.PopRename(), item => item.CanRename())
                .AddSingle("Tags", iconTags, item => item.OpenTags())
                .Add("Delete", iconDelete, PopupDelete, items => items.All(item => item.CanDelete()));

            // Applied in Start rather than Awake so derived lists and injected services are ready
            // before the first sort.
            SortingMethodChanged(_sortDropdown.value);
            SortingOrderChanged(_sortReverseToggle.isOn);
            
            var storedTagsJson = PlayerPrefs.GetString(SelectedTagsKey, string.Empty);
            // An empty or absent preference means no tag filter; the filter is only rebuilt when
            // tags were stored.
            if (!string.IsNullOrEmpty(storedTagsJson))
            {
                var storedTags = JsonConvert.DeserializeObject<List<string>>(storedTagsJson);
                _selectedTags.AddRange(storedTags);
                UpdateFilter();
            }
            
            UpdateTagSelection();
        }

        private void OnDestroy()
        {
            // Tags whose item ids are no longer listed are dropped from the collection when the
            // view is destroyed.
            TagCollection.RemoveUnusedItems(Items.Select(item => item.Key).ToList());
            PlayerPrefs.SetString(SelectedTagsKey, JsonConvert.SerializeObject(_selectedTags));
        }

        #region Events

        /// <summary>
        /// Deletion happens only on confirmation; the selection is then cleared because the deleted
        /// items are gone.
        /// </summary>
        private void PopupDelete(TItem[] items)
        {
            _dialogBox.ShowDialog(
                "{Text.Delete}",
                "{Text.Warning.Delete}",
                new DialogButton("{Text.Warning.Yes}", () =>
                {
                    items.ForEach(item => item.Delete());
                    _selectedItems.Clear();
                }),
                new DialogButton("{Text.Warning.No}"));
        }

        protected override void ItemSetup(TItem item, string id, TData data)
        {
            item.OnSelected.AddListener(() => OnSelected(item));
            item.OnPointerDown.AddListener(() => OnItemDown(item));
            item.OnPointerUp.AddListener(() => OnItemUp(item));
            // A drag cancels the pending pointer-up reselect, so the multi-item selection survives
            // the drag.
            item.OnBeginDrag.AddListener(() => _usePointerUp = false); // we may drag multiple items, so we should not deselect them on our way here

            item.TagsCollection = TagCollection;
            
            base.ItemSetup(item, id, data);
        }

        #endregion

        #region Multi-Selection

        /// <summary>
        /// Pointer down selects immediately only for an unselected item without left modifiers, or
        /// whenever right shift is held; otherwise pointer up decides.
        /// </summary>
        private void OnItemDown(TItem target)
        {
            _usePointerUp = true;

            // Check if the media item was not selected,
            // and the user is also not shift+control selecting multiple items.
            // - clear selection of the other items and use this one
            if (!_selectedItems.Contains(target) &&
                (!Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.LeftShift)) ||
                Input.GetKey(KeyCode.RightShift))
            {
                OnSelected(target);
            }
        }

        private void OnItemUp(TItem target)
        {
            if (_usePointerUp)
            {
                OnSelected(target);
            }
        }

        /// <summary>
        /// Left control toggles one item, either shift selects a range, and no modifier selects
        /// only the target.
        /// </summary>
        private void OnSelected(TItem target)
        {
            if (Input.GetKey(KeyCode.LeftControl))
            {
                MarkIncrementalSelection(target);
            }
            else if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                MarkSelectionRange(target);
            }
            else
            {
                MarkSelection(target);
            }
        }

        /// <summary>
        /// Selects every item between the anchor and the target by display index, inclusive at both
        /// ends. Anchor 5 and target 2 select indices 2 to 5, four items.
        /// </summary>
        private void MarkSelectionRange(TItem target)
        {
            var endSelectionIndex = target.GetIndex();
            // Falls back to the first selected item, then to index 0 when nothing is selected.
            var beginSelectionIndex =
                _lastSingleSelectedItem != null ? _lastSingleSelectedItem.GetIndex() : _selectedItems.Count > 0 ? _selectedItems[0].GetIndex() : 0;

            if (beginSelectionIndex > endSelectionIndex)
            {
                (beginSelectionIndex, endSelectionIndex) = (endSelectionIndex, beginSelectionIndex);
            }

            // Skip and Take run on items ordered by index, so this assumes indices run
            // contiguously from zero.
            var newSelection = Items.Values.OrderBy(item => item.GetIndex()).Skip(beginSelectionIndex).Take(endSelectionIndex + 1 - beginSelectionIndex).ToArray();

            _selectedItems.ForEach(item => item.MarkSelected(false));
            _selectedItems.Clear();
            _selectedItems.AddRange(newSelection);
            _selectedItems.ForEach(item => item.MarkSelected(true));
        }

        private void MarkSelection(TItem item)
        {
            _lastSingleSelectedItem = item;

            _selectedItems.ForEach(listItem => listItem.MarkSelected(false));
            _selectedItems.Clear();
            item.MarkSelected(true);
            _selectedItems.Add(item);
        }

        private void MarkIncrementalSelection(TItem item)
        {
            // Removing the anchor clears it so a later shift range does not start from a
            // deselected item.
            if (_selectedItems.Contains(item))
            {
                _lastSingleSelectedItem = null;
                
                item.MarkSelected(false);
                _selectedItems.Remove(item);
            }
            else
            {
                _lastSingleSelectedItem = item;

                _selectedItems.Add(item);
                item.MarkSelected(true);
            }
        }

        #endregion Multi-Selection

        #region Filtering

        private void FilterItems(string filter)
        {
            UpdateFilter();
        }

        /// <summary>
        /// Search is a case-insensitive substring match on the displayed name, combined with the
        /// tag filter by AND.
        /// </summary>
        private void UpdateFilter()
        {
            var filter = _searchInput.text.ToLower();

            bool NameFilter(TData data)
            {
                var id = GetId(data);
                // Items is looked up by id, so the filter only works for data already added to the
                // list.
                return Items[id].GetName().ToLower().Contains(filter);
            }

            bool TagFilter(TData data)
            {
                // We have an exception for null/empty tags, so we avoid filtering in that case
                return _selectedTags.IsNullOrEmpty() ||
                       _selectedTags.Any(t => TagCollection.IsItemSelected(GetId(data), t));
            }

            SetFilter(data => NameFilter(data) && TagFilter(data));
        }

        #endregion Filtering

        #region Sorting

        /// <summary>
        /// Called when the sorting method has changed by the user.
        /// </summary>
        /// <param name="key">The new sorting key.</param>
        protected abstract void SortKeyChanged(TSortKey key);

        private void SortingMethodChanged(int option)
        {
            PlayerPrefs.SetInt(SortPrefKey, option);
            SortKeyChanged((TSortKey) Enum.ToObject(typeof(TSortKey), option));
        }

        /// <summary>
        /// The order is applied before being stored; 1 means descending and 0 ascending.
        /// </summary>
        private void SortingOrderChanged(bool descending)
        {
            SetSortOrder(descending);
            PlayerPrefs.SetInt(OrderPrefKey, descending ? 1 : 0);
        }

        #endregion

        #region Tags

        /// <inheritdoc />
        public bool IsTagSelected(TagObject tag)
        {
            return _selectedTags.Contains(tag.Id);
        }

        /// <inheritdoc />
        public void SetTagSelected(TagObject tag, bool selected)
        {
            if (selected)
            {
                _selectedTags.Add(tag.Id);
            }
            else
            {
                _selectedTags.Remove(tag.Id);
            }
            
            // Filter and the tag button state both depend on the tag set, so both refresh on every
            // change.
            UpdateFilter();
            UpdateTagSelection();
        }
        
        private void UpdateTagSelection()
        {
            // The indicator and alternate sprite show that a tag filter is active.
            _tagUsageIndicator.enabled = _selectedTags.Count > 0;
            _tagImage.sprite = _selectedTags.Count > 0 ? _tagUsageSprite : _defaultTagSprite;
        }

        private void OpenTag()
        {
            _tagSelectorWindow.Show("{Text.FilterTags}", TagCollection, this);
        }

        #endregion
    }
}
