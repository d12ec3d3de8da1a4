/*
 * Inline rename control that swaps a text label for an input field and reports accepted names.
 * PopRename enters edit mode, and ending the input edit calls Rename, which updates the label and
 * raises OnEdit with the old and new text. A click outside the control, Escape or Return leaves
 * edit mode. Layout queries are answered from the label, so surrounding layout groups size the
 * control by its text, with a floor on the minimum width.
 */
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class UITextRenamer : MonoBehaviour, ILayoutElement
    {
        #region OPTIONS
        #region SERIALIZED_MEMBERS
        /// <summary>
        /// Lower bound for the reported minimum width; for example, a label needing 80 reports 150.
        /// </summary>
        [SerializeField] private float _minWidth = 150;
        #endregion
        #region EXPOSED_MEMBERS
        public UndoInputField EditInput;
        public TMPro.TextMeshProUGUI LabelText;
        #endregion
        #region INTERNAL_PROPERTIES
        #endregion
        #endregion
        #region CACHED
        #region EVENTS
        public UnityEvent<string, string> OnEdit = new GenericEvent<string, string>();
        #endregion
        #region COMPONENTS
        private Canvas _canvas;
        private RectTransform _rectTransform;
        #endregion
        #region VARIABLES
        
        /// <summary>
        /// Uses activeInHierarchy, so it reads false while this object or a parent is inactive.
        /// </summary>
        public bool IsBeenEdited => EditInput.gameObject.activeInHierarchy;

        public string Text
        {
            get => LabelText.text;
            set => LabelText.text = value;
        }
        #endregion
        #endregion
        #region INITIALIZATION
        #endregion
        #region FLOW
        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _canvas = GetComponentInParent<Canvas>();
            EditInput.onEndEdit.AddListener(Rename);
            EditInput.UndoSaveMode = UndoSaveMode.OnSubmit;
            // Starts in label mode; if the input is already inactive, SetEdit returns without
            // touching either object.
            SetEdit(false);
        }

        private void OnEnable()
        {
            // Keeps the input in step with the label without raising its change events.
            EditInput.SetValueWithoutNotify(Text);
        }

        private void Update()
        {
            if (IsBeenEdited)
            {
                // A left or right click outside the control's rect, tested with the canvas camera,
                // leaves edit mode.
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
                {
                    if (!RectTransformUtility.RectangleContainsScreenPoint(_rectTransform, Input.mousePosition, _canvas.worldCamera))
                    {
                        SetEdit(false);
                    }
                }
            }
        }

        private void LateUpdate()
        {
            if (IsBeenEdited)
            {
                if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Return))
                {
                    SetEdit(false);
                }
            }
        }
        #endregion
        #region METHODS
        public void PopRename()
        {
            SetEdit(true);
        }

        public void SetEdit(bool editing)
        {
            // Repeated calls with the current state do nothing, so an edit in progress isn't
            // reset.
            if (IsBeenEdited == editing)
            {
                return;
            }
            LabelText.gameObject.SetActive(!editing);
            EditInput.gameObject.SetActive(editing);
            
            if (editing)
            {
                // The input starts with the current label text and receives focus.
                EditInput.SetValueWithoutNotify(Text);
                EditInput.Input.Focus();
            }
        }

        private void Rename(string newName)
        {
            // Empty or unchanged names are ignored, and edit mode ends either way. Example:
            // renaming "A" to "B" invokes OnEdit("A", "B").
            if (!string.IsNullOrEmpty(newName) && newName != Text)
            {
                string oldText = Text;
                Text = newName;
                OnEdit.Invoke(oldText, Text);
                // The label's size may change, so the layout is marked for rebuild.
                LayoutRebuilder.MarkLayoutForRebuild(_rectTransform);
            }
            SetEdit(false);
        }
        #endregion
        #region Implementations
        /// <summary>
        /// Layout calculation is delegated to the label.
        /// </summary>
        void ILayoutElement.CalculateLayoutInputHorizontal()
        {
            LabelText.CalculateLayoutInputHorizontal();
        }

        void ILayoutElement.CalculateLayoutInputVertical()
        {
            LabelText.CalculateLayoutInputVertical();
        }

        /// <summary>
        /// Minimum width where to less text will overflow
        /// </summary>
        float ILayoutElement.minWidth => Mathf.Max(LabelText.minWidth, _minWidth);
        /// <summary>
        /// The remaining layout sizes and the priority come straight from the label.
        /// </summary>
        float ILayoutElement.preferredWidth => LabelText.preferredWidth;
        float ILayoutElement.flexibleWidth => LabelText.flexibleWidth;

        float ILayoutElement.minHeight => LabelText.minHeight;
        float ILayoutElement.preferredHeight => LabelText.preferredHeight;
        float ILayoutElement.flexibleHeight => LabelText.flexibleHeight;

        int ILayoutElement.layoutPriority => LabelText.layoutPriority;
        #endregion
    }

}
