/*
 * A list row for one TagObject. It shows the tag's name and colour and forwards select and edit
 * clicks to the injected tag selector window. The row's selected state lives only in whether
 * SelectedIcon is active.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class TagItem : ListViewItem<string, TagObject>, IPointerClickHandler
    {
        [Inject] private ITagSelectorWindow _tWindow = null;

        public Image ColorBackground;
        public Image SelectedIcon;
        [SerializeField] private TMP_Text _nameTagText;
        [SerializeField] private Button _selectButton;
        [SerializeField] private Button _editButton;

        private bool IsSelected
        {
            get => SelectedIcon.gameObject.activeSelf;
            set => SelectedIcon.gameObject.SetActive(value);
        }

        public void Refresh()
        {
            // Also renames the GameObject after the tag.
            this.name = Data.Name;

            _nameTagText.text = Data.Name;
            this.ColorBackground.color = Data.Color;
        }

        private void Awake()
        {
            _selectButton.onClick.AddListener(() => ActionSelect());
            _editButton.onClick.AddListener(() => ActionEdit());
        }

        protected override void ItemSetup(TagObject data)
        {
            Refresh();

            // The selected state comes from the window, so rebuilt rows keep it.
            IsSelected = _tWindow.IsTagSelected(data);

            // A tag with no name opens the editor as soon as its row is set up.
            if (string.IsNullOrEmpty(data.Name))
            {
                ActionEdit();
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
        }

        private void ActionSelect()
        {
            // The icon is toggled first, and the new state is then reported to the window.
            IsSelected = !IsSelected;
            _tWindow.SelectTagItem(this.Data, this.IsSelected);
        }

        private void ActionEdit()
        {
            _tWindow.EditTag(Data);
        }
    }

}
