/*
 * A modal picker that lists components from a search data source, filters them by the search box
 * text, and hands the chosen one back through a callback or an awaitable result. Show stores the
 * source, selection and callback, hooks the list's selection event, rebuilds the list and
 * activates the window, while Hide clears that state and deactivates it. While visible, Update
 * reads Escape, Return and the arrow keys each frame and sends other typed characters into the
 * search box. Selections pass through OnItemSelected, and only ConfirmSelectionAndClose invokes
 * the callback before hiding.
 */
using ELNERA.BaseUnity;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Cysharp.Threading.Tasks;
using ModestTree;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class SelectTargetWindow : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Lowercased typed input is tested against this, so a key that produced a letter, digit,
        /// parenthesis, space or one of the listed accented letters counts as typing meant for the
        /// search box.
        /// </summary>
        private readonly Regex _anyCharacterRegex = new Regex("[a-z0-9\\(\\) áàâãéèêíïóôõöúçñ]+");

        [SerializeField] private RectTransform _innerPanel;

        [Space]
        [SerializeField] private TargetList _targetList;
        
        [SerializeField] private TMP_InputField _searchBox;
        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Button _removeButton;

        [Inject] private EditorSceneManager _sceneManager;

        public TargetList Targets => _targetList;
        
        private ISearchDataSource _dataSource;
        private Component _selected;
        private Action<Component> _onSelectedCallback;

        private void Awake()
        {
            _closeButton.onClick.AddListener(Hide);
            _cancelButton.onClick.AddListener(Hide);
            _confirmButton.onClick.AddListener(OnConfirmButton);
            _removeButton.onClick.AddListener(OnClickRemove);
            // Each edit of the search text rebuilds the list from _dataSource, which Show assigns
            // before the window becomes active.
            _searchBox.onValueChanged.AddListener(FilterElements);
        }

        private void Start()
        {
            // The window starts hidden, with no callback or list hook left behind.
            Hide();
        }

        private void Update()
        {
            ProcessShortcuts();
        }

        private void ProcessShortcuts()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                Hide();
            if (Input.GetKeyDown(KeyCode.Return))
                SubmitFirstItem();
            if (Input.GetKeyDown(KeyCode.UpArrow))
                SelectNextItem(-1);
            if (Input.GetKeyDown(KeyCode.DownArrow))
                SelectNextItem(1);

            // A focused search box already takes typed keys itself, so characters are only
            // redirected when it is not focused.
            if (Input.anyKeyDown && !_searchBox.isFocused)
            {
                TryFocusSearchBox();
            }
        }

        private void TryFocusSearchBox()
        {
            // Return gives a newline and the arrows give no character, so the pattern does not
            // match them and they do not pull focus.
            if (_anyCharacterRegex.IsMatch(Input.inputString.ToLower()))
            {
                _searchBox.Focus();
                // The keystroke that caused the focus arrived before the field was focused, so it
                // is appended by hand, and the caret moves to the end so further typing follows
                // it.
                _searchBox.text += Input.inputString;
                _searchBox.caretPosition = _searchBox.text.Length;
            }
        }

        private void SubmitFirstItem()
        {
            // Return confirms the current selection only while it is still a listed item; a
            // selection filtered out of the list falls through to the first active row.
            if (_selected != null && _targetList.Any(item => item.Data == _selected))
            {
                OnItemSelected(_selected, true);
                return;
            }

            var firstChild = _targetList.ItemContainer.GetChildren().FirstOrDefault(t => t.gameObject.activeSelf);
            if (firstChild != null)
            {
                OnItemSelected(firstChild.GetComponent<TargetItem>().Data, true);
            }
        }


        /// <summary>
        /// direction is -1 for Up and +1 for Down. With no selection among the listed items, the
        /// first active row is selected instead of moving. Otherwise the selected row's position
        /// among active rows is shifted, so a selection at index 2 with Up becomes index 1.
        /// </summary>
        private void SelectNextItem(int direction)
        {
            //Check if selected == null first
            if (_selected == null || _targetList.All(item => item.Data != _selected))
            {
                if (_targetList.Count > 0)
                {
                    // Guarded by Count, but First throws if every item is inactive.
                    var firstChild = _targetList.ItemContainer.GetChildren().First(t => t.gameObject.activeSelf).GetComponent<TargetItem>();
                    OnItemSelected(firstChild.Data, false);
                }
                return;
            }
            
            //Otherwise move according to direction
            var activeTransforms = _targetList.ItemContainer.GetChildren()
                .Where(child => child.gameObject.activeSelf).ToArray();
            
            var index = 
                _targetList.First(item => item.Data == _selected).Yield()
                .Select(item => item.transform)
                .Select(t => activeTransforms.IndexOf(tListItem => t == tListItem))
                .Single() + direction;

            // An index past either end is ignored, so Up on the first row or Down on the last
            // leaves the selection unchanged.
            if (index.IsBetween(0, activeTransforms.Length - 1))
            {
                var transform = activeTransforms[index];
                OnItemSelected(transform.GetComponent<TargetItem>().Data, false);
            }
        }

        /// <summary>
        /// Completes when the callback fires, or with null when the window is closed via Escape,
        /// Cancel or the close button without invoking it.
        /// </summary>
        public async UniTask<T> ShowAsync<T>(ISearchDataSource source, T selected, bool showRemoveButton = false)
            where T : Component
        {
            // result stays null unless the callback runs. The callback fires before Hide in
            // ConfirmSelectionAndClose, so result is already set when the wait sees the window go
            // inactive.
            var result = default(T);
            var isDone = false;
            Show(source, selected, component =>
            {
                isDone = true;
                result = component;
            }, showRemoveButton);

            await UniTask.WaitUntil(() => isDone || !gameObject.activeSelf);

            return result;
        }

        public async void Show<T>(ISearchDataSource source, T selected, Action<T> onSelected, bool showRemoveButton = false)
            where T: Component
        {
            _selected = selected;
            _dataSource = source;
            // The typed callback is stored as Action<Component>; a component that is not a T
            // reaches onSelected as null through the as cast.
            _onSelectedCallback = component => onSelected?.Invoke(component as T);
            // Clicks on list rows now route into OnItemSelected until Hide clears this hook.
            _targetList.OnItemSelected = OnItemSelected;

            // The list is filtered by whatever text the search box still holds from its previous
            // use.
            FilterElements(_searchBox.text);
            _targetList.SetSelected(_selected);
            _removeButton.gameObject.SetActive(showRemoveButton);
            // The last sibling is drawn above the other sibling UI; Hide moves it back to first.
            transform.SetAsLastSibling();
            gameObject.SetActive(true);
            _searchBox.Focus();
            
            // The scroll runs a frame later, after the list rebuilt by FilterElements has had a
            // frame to update.
            await UniTask.DelayFrame(1);
            _targetList.ScrollSelectedItemIntoView();
        }
        
        public void Show(Type type, Component selected, Action<Component> onSelected, bool showRemoveButton = false)
        {
            // Wraps the active scene and the requested type in a SceneDataSource.
            Show(new SceneDataSource(_sceneManager.ActiveScene, type), selected, onSelected, showRemoveButton);
        }

        /// <summary>
        /// With the callback and list hook cleared, late clicks or confirms do nothing until the
        /// next Show.
        /// </summary>
        private void Hide()
        {
            _selected = null;
            _onSelectedCallback = null;
            _targetList.OnItemSelected = null;
            gameObject.SetActive(false);
            transform.SetAsFirstSibling();
        }

        /// <summary>
        /// close false only moves the highlight, as the arrow keys do; true also confirms and
        /// hides.
        /// </summary>
        private void OnItemSelected(Component component, bool close)
        {
            _selected = component;
            _targetList.SetSelected(component);
            
            if (close)
                ConfirmSelectionAndClose();
            
        }

        private void FilterElements(string filter = ""){
            filter = filter.ToLower();
            var filterIsEmpty = String.IsNullOrEmpty(filter);
            //you shouldn't filter whenever the box is empty, for performance reasons
            var elements = _dataSource.GetItems().Where(c => filterIsEmpty || c.name.ToLower().Contains(filter)).ToList();
            // The current selection is passed in so its highlight survives filtering.
            _targetList.Setup(elements, _selected);
        }

        
        /// <summary>
        /// submitIfNull lets Remove send null to the callback; otherwise a null selection closes
        /// without calling back.
        /// </summary>
        private void ConfirmSelectionAndClose(bool submitIfNull = false)
        {
            if (submitIfNull || _selected != null)
                _onSelectedCallback?.Invoke(_selected);
            Hide();
        }

        private void OnClickRemove()
        {
            // Clearing the selection first makes the forced submit deliver null, which callers
            // receive as removal.
            OnItemSelected(null, false);
            ConfirmSelectionAndClose(true);
        }

        private void OnConfirmButton()
        {
            // With nothing selected, Confirm acts like Return and picks the first visible row; an
            // empty list leaves the window open.
            if (_selected == null)
                SubmitFirstItem();
            else
                ConfirmSelectionAndClose();
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // A click outside _innerPanel, on the surrounding area, confirms the current selection
            // and closes; clicks inside are ignored here.
            if (!RectTransformUtility.RectangleContainsScreenPoint(_innerPanel, eventData.position,
                eventData.enterEventCamera))
                ConfirmSelectionAndClose();
        }
    }

}
