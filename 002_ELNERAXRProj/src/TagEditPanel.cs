/*
 * Edits a TagObject's name and colour. Show fills the fields from the tag and stores the save and
 * delete callbacks. The colour is either a palette entry chosen in the colour list or a custom
 * swatch edited through the injected colour picker. Saving, by button or the Return key, writes
 * both values back to the tag, runs the save callback and hides the panel. Deleting asks for
 * confirmation before running the delete callback. OnShow and OnHide let the owning window react.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using IVInput = UnityEngine.Input;

namespace ELNERA.XRProj
{
    public class TagEditPanel : MonoBehaviour
    {
        [SerializeField] private TMP_InputField _nameInput;
        [SerializeField] private TagColorPalette _palette;
        [SerializeField] private TagColorList _colorList;
        [SerializeField] private Button _saveButton;
        [SerializeField] private Button _deleteButton;

        [Header("CustomColor")]
        [SerializeField] private Toggle _customColorToggle;
        [SerializeField] private Image _customColorImage;
        [SerializeField] private Button _editColorButton;

        [Inject] private IColorPicker _picker = null;
        [Inject] private IDialogBox _dialogBox = null;

        private TagObject _target;
        private System.Action _onSave;
        private System.Action _onDelete;

        public event System.Action OnShow;
        public event System.Action OnHide;

        private void Awake()
        {
            // The palette index is the list item key, so the index returned by GetFirstSelected
            // maps straight back to _palette.Colors.
            for (int i = 0; i < _palette.Colors.Count; i++)
            {
                Color item = _palette.Colors[i];
                _colorList.AddItem(i, item);
            }

            _saveButton.onClick.AddListener(OnClickSave);
            _deleteButton.onClick.AddListener(OnClickDelete);
            _editColorButton.onClick.AddListener(OnClickEditColor);
        }

        public void Show(TagObject target, System.Action onSave, System.Action onDelete = null)
        {
            this.gameObject.SetActive(true);

            _nameInput.Focus();
            _nameInput.text = target.Name;
            _target = target;
            _onSave = onSave;
            _onDelete = onDelete;

            // Delete is enabled only when the caller passed a delete callback.
            _deleteButton.interactable = onDelete != null;

            // Example: a tag whose colour equals palette entry 2 gets list item 2 selected; any
            // other colour turns the custom toggle on instead.
            if (TryGetSelectedColorInPalette(target.Color, out var index))
            {
                _colorList.SetSelected(index, true);
            }
            else
            {
                _customColorToggle.SetIsOnWithoutNotify(true);
            }

            // The custom swatch always starts at the tag's current colour, whether or not that
            // colour is in the palette.
            _customColorImage.color = target.Color;

            // Moving to the last sibling draws the panel above its siblings; Hide moves it back to
            // the first.
            this.transform.SetAsLastSibling();

            this.OnShow?.Invoke();
        }

        private void Update()
        {
            // Update runs only while the panel is active, so Return saves only while it is shown.
            if (IVInput.GetKeyDown(KeyCode.Return))
            {
                OnClickSave();
            }
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
            this.transform.SetAsFirstSibling();

            this.OnHide?.Invoke();
        }

        private void OnClickSave()
        {
            _target.Name = _nameInput.text;
            // A selected palette entry wins; the custom swatch colour is used only when no palette
            // item is selected.
            var color = _colorList.GetFirstSelected(out var index) ? _palette.Colors[index] : _customColorImage.color;
            _target.Color = color;

            _onSave?.Invoke();

            Hide();
        }

        private void OnClickDelete()
        {
            // Running the delete callback and hiding happen only in the Yes branch of the dialog.
            _dialogBox.ShowDialog("{Text.Alert}", "{Text.Tags.DeleteAlert}", DialogBox.YesCancel(() =>
            {
                _onDelete?.Invoke();

                Hide();
            }));
        }

        private void OnClickEditColor()
        {
            // UpdateColor only repaints the swatch; SaveColor also turns on the custom toggle.
            _picker.Show(_customColorImage.color, UpdateColor, SaveColor);
        }

        private void UpdateColor(Color color)
        {
            _customColorImage.color = color;
        }

        private void SaveColor(Color color)
        {
            UpdateColor(color);

            _customColorToggle.SetIsOnWithoutNotify(true);
        }

        private bool TryGetSelectedColorInPalette(Color target, out int index)
        {
            for (int i = 0; i < _palette.Colors.Count; i++)
            {
                // Uses Color's == operator and returns the first matching index, or -1 when none
                // matches.
                if (_palette.Colors[i] == target)
                {
                    index = i;
                    return true;
                }
            }

            index = -1;
            return false;
        }
    }

}
