/*
 * Lists the tags of an ITagCollection, with a search filter, creation, editing and deletion. The
 * tag selection is read from and written to an ITagSelector. Show must run before the other
 * operations, because it sets the collection and selector they use. Editing goes through
 * TagEditPanel, whose show and hide events toggle the back button. Escape hides the window.
 */
using ELNERA.BaseNetworking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

using ELNERA.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using IVInput = UnityEngine.Input;

namespace ELNERA.XRProj
{
    public class TagSelectorWindow : MonoBehaviour, ITagSelectorWindow
    {
        [SerializeField] private TextMeshProUGUI _titleText;
        [SerializeField] private TagListView _tagList;
        [SerializeField] private TMP_InputField _searchBox;
        [SerializeField] private Button _addButton;
        [SerializeField] private TagEditPanel _editPanel;
        [SerializeField] private Button _backButton;

        [Space]
        [SerializeField] private TagColorPalette _colorPalette;

        private ITagCollection _collection;
        private ITagSelector _selector;

        public bool IsVisible => this.gameObject.activeSelf;

        private void Awake()
        {
            _addButton.onClick.AddListener(() => CreateTag("NewTag"));
            _searchBox.onValueChanged.AddListener(GetTagItems);
            _backButton.onClick.AddListener(_editPanel.Hide);

            // The edit panel starts hidden, and Start hides the whole window on its first frame.
            _editPanel.Hide();
            _editPanel.OnShow += OnBeginEdit;
            _editPanel.OnHide += OnEndEdit;
        }

        private void Start()
        {
            this.Hide();
        }

        private void Update()
        {
            ProcessShortcuts();
        }

        public bool IsTagSelected(TagObject tag)
        {
            return _selector.IsTagSelected(tag);
        }

        private void CreateTag(string name)
        {
            // The tag gets a random palette colour and the placeholder name.
            var newTag = new TagObject()
            {
                Color = _colorPalette.GetRandomColor(),
                Name = name
            };

            // The tag is added to the collection and the list only on save; hiding the panel
            // without saving discards it.
            _editPanel.Show(newTag, onSave: () =>
            {
                _collection.Add(newTag);
                _tagList.AddItem(newTag.Id, newTag);
            });
        }

        public void RemoveTag(TagObject tag)
        {
            _collection.RemoveTag(tag);
            _tagList.Remove(tag);
            // Removing a tag also deselects it, so the selector does not keep it.
            SelectTagItem(tag, false);
        }

        private void OnTagEdited(TagObject tag)
        {
            _collection.OnTagEdited(tag);
            // The row is looked up by tag Id and refreshed, so its name and colour match the edit.
            _tagList[tag.Id].Refresh();
        }

        public void EditTag(TagObject tag)
        {
            _editPanel.Show(tag, onSave: () => OnTagEdited(tag), onDelete: () => RemoveTag(tag));
        }

        public void SelectTagItem(TagObject tagInfo, bool select)
        {
            _selector.SetTagSelected(tagInfo, select);
        }

        public void Show(string title, ITagCollection collection, ITagSelector selector)
        {
            _titleText.SetLocalizedText(title);

            _collection = collection;
            _selector = selector;
            this.gameObject.SetActive(true);

            _editPanel.Hide();

            GetTagItems();
        }

        public void Hide()
        {
            ClearInput();

            this.gameObject.SetActive(false);
            this.transform.SetAsFirstSibling();
        }

        private void GetTagItems(string value = null)
        {
            _tagList.Setup(_collection.Tags);

            // Case-insensitive substring match; a null or empty search shows every tag. Example:
            // "re" matches "Red" and "Tree".
            _tagList.Setup(_collection.Tags.Where(obj => string.IsNullOrEmpty(value) || obj.Name.ToLower().Contains(value.ToLower())).ToList());
        }

        private void ClearInput()
        {
            _searchBox.Select();
            // Setting the text without notification clears the search without triggering a list
            // rebuild.
            _searchBox.SetTextWithoutNotify(string.Empty);
        }

        private void OnBeginEdit()
        {
            _backButton.gameObject.SetActive(true);
        }

        private void OnEndEdit()
        {
            _backButton.gameObject.SetActive(false);
        }

        private void ProcessShortcuts()
        {
            // Runs each frame while the window is active, and hides the whole window even while
            // the edit panel is open.
            if (IVInput.GetKeyDown(KeyCode.Escape))
            {
                Hide();
            }
        }
    }
}
