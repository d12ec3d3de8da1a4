/*
 * Drives a searchable pop-up list of group presets backed by one LibraryGroupPresetCollection,
 * which is created lazily and shared through GetCollection. Typing in the search box refilters the
 * list, Show and Hide toggle the panel, and Escape hides it on the frame it is pressed. Removal
 * goes through the undo manager, so undoing writes the preset file back and re-adds the item.
 * Selecting a preset adds a track built from it when the animation UI allows a new track.
 */
using System;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class  GroupPresetSelector : MonoBehaviour, IGroupPresetSelector
    {
        [SerializeField] private TextMeshProUGUI _titleText;
        [SerializeField] private TMP_InputField _searchBox;
        [SerializeField] private GroupPresetListView _groupPresetList;

        [Inject] private IUndoManager _undo;
        [Inject] private AnimationUIManager _animationUIManager;

        private LibraryGroupPresetCollection _fileCollection;

        public void Awake()
        {
            // Each change passes the new search text, so the list is refiltered on every
            // keystroke.
            _searchBox.onValueChanged.AddListener(GetGroupPresetItems);
        }

        private void Start()
        {
            StartFileCollection();
            // Runs after the collection exists, so Show can fill the list straight away.
            Hide();
        }

        private void Update()
        {
            ProcessShortcuts();
        }

        private void ClearInput()
        {
            _searchBox.Select();
            // The text is cleared without notifying, so the list is not rebuilt here; the next
            // Show rebuilds it unfiltered.
            _searchBox.SetTextWithoutNotify(string.Empty);
        }

        private void StartFileCollection()
        {
            _fileCollection = GetCollection();
        }

        private void GetGroupPresetItems(string value = null)
        {
            //Setup collection
            _groupPresetList.Setup(_fileCollection.GroupPreset);
            
            // Matching ignores case: the text "arm" keeps an Id "LeftARM". A null or empty value
            // keeps every preset.
            _groupPresetList.Setup(_fileCollection.GroupPreset
                         .Where(obj => string.IsNullOrEmpty(value) || obj.Id.ToLower().Contains(value.ToLower()))
                         .ToList());
        }

        public void Hide()
        {
            ClearInput();
            gameObject.SetActive(false);
            //send to back in hierarchy
            transform.SetAsFirstSibling();
        }

        public void Show(string title)
        {
            _titleText.SetLocalizedText(title);
            gameObject.SetActive(true);
            _searchBox.Select();
            GetGroupPresetItems();
        }

        public void Create(GroupPresetObject data)
        {
            _fileCollection.Add(data);
            GetGroupPresetItems();
        }
        
        public void Remove(GroupPresetObject data)
        {
            // On undo the file is written back first, from the held object or from the text kept
            // at deletion, and then Create adds the item again and refreshes the list.
            _undo.AddCommand(
                () => ApplyRemove(data), 
                () =>
                {
                    data.CreateFilePreset();
                    Create(data);
                }, true);
        }

        private void ApplyRemove(GroupPresetObject data)
        {
            _fileCollection.Remove(data);
            data.DeleteFilePreset();
            GetGroupPresetItems();
        }

        public void Select(GroupPresetObject data)
        {
            if (_animationUIManager.CanAddNewTrack())
            {
                _animationUIManager.AddNewTrack(new GroupPresetTemplate(data));
            }
        }
        
        public string Edit(GroupPresetObject data, string newName)
        {
            string old = data.Id;
            var result = _fileCollection.Edit(data, newName);

            // The file is moved only when the collection returns exactly the requested name; any
            // other result leaves the file where it is and is returned to the caller as is.
            if (result.Equals(newName))
            {
                data.EditFilePreset(old);
            }

            return result;
        }

        public LibraryGroupPresetCollection GetCollection()
        {
            // The collection is created on the first call only; StartFileCollection and later
            // callers get the same instance.
            return _fileCollection ??= new LibraryGroupPresetCollection("groupPreset");
        }

        private void ProcessShortcuts()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Hide();
            }
        }
    }
}
