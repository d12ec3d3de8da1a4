/*
 * Connects the MediaLibraryManager to the media list shown in the editor. Start subscribes to the
 * manager's add, remove, load and progress events, wires the import button, and then adds every
 * file already held by the manager. Items whose data is not yet loaded show a loading operation.
 * Progress events update that operation, and the load event completes it and refreshes the item.
 * Importing opens a multi-select file panel using the filter built in Awake and hands each chosen
 * path to the manager, whose error messages appear in a dialog.
 */
using System.IO;
using ELNERA.XRProjBase;
using SFB;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Serialization;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Editor view for media library that displays all imported data and handles the import process.
    /// </summary>
    public partial class LibraryMediaView : EditorView
    {
        public LibraryMediaList MediaList;
        [FormerlySerializedAs("AddButton")]
        public Button ImportButton;
        private                  ExtensionFilter[] _mediaFilter;

        [Inject] private MediaLibraryManager _mediaLibrary;

        protected override void Awake()
        {
            base.Awake();

            // Built once in Awake, so the filter exists before Start makes the import button
            // usable.
            _mediaFilter = CreateMediaFilter();
        }

        private void Start()
        {
            _mediaLibrary.OnFileAdded += AddMedia;
            _mediaLibrary.OnFileRemoved += RemoveMedia;
            _mediaLibrary.OnFileLoaded += MediaLoaded;
            _mediaLibrary.OnFileLoadProgress += MediaLoadProgressUpdated;

            ImportButton.onClick.AddListener(ImportMediaDialog);

            // Existing files are added after subscribing, so files added later still arrive
            // through OnFileAdded.
            foreach (var file in _mediaLibrary.Files.Values)
            {
                AddMedia(file);
            }
        }

        private void ImportMediaDialog()
        {
            void OnError(string message)
            {
                // The message becomes part of a localization key; the doubled braces produce
                // literal braces, e.g. "NotFound" gives "{Text.File.Error.NotFound}".
                DialogBox.ShowDialog("{Text.Error}", $"{{Text.File.Error.{message}}}");
            }

            var paths = FileBrowser.OpenFilePanel("Select", "MediaFolder", _mediaFilter, true);
            foreach (var path in paths)
            {
                _mediaLibrary.AddMedia(path, OnError);
            }
        }

        private void AddMedia(LibraryMediaData mediaData)
        {
            // Duplicate ids are logged and skipped, so an add event for a file already listed does
            // not create a second item.
            if (MediaList.HasItem(mediaData.Id))
            {
                Debug.LogError($"Item {mediaData.Id} was already added");
                return;
            }

            var item = MediaList.AddItem(mediaData);

            if (!mediaData.IsLoaded)
            {
                item.BeginOperation("{Text.Loading}");
            }
        }

        private void RemoveMedia(LibraryMediaData mediaData)
        {
            MediaList.RemoveItem(mediaData);
        }

        private void MediaLoaded(LibraryMediaData data)
        {
            // Events for ids that have no item in the list are ignored.
            if (MediaList.TryGetItem(data.Id, out var item))
            {
                item.CompleteOperation();
                item.Refresh();
            }
        }

        private void MediaLoadProgressUpdated(LibraryMediaData data, float progress)
        {
            if (MediaList.TryGetItem(data.Id, out var item))
            {
                item.UpdateOperationProgress(progress);
            }
        }

        /// <inheritdoc />
        public override string Id { get; } = "MediaLibrary";
    }
}
