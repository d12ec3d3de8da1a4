/*
 * Connects the ModelLibraryManager to the model list in the editor and starts imports. Start
 * subscribes to the add, remove, conversion progress, conversion error and converted events, then
 * lists every model the manager already holds. Models that are not yet complete show a
 * "converting" operation. Progress updates that operation, and the converted event completes it
 * and refreshes the item. Imported files go through ConvertFile, which sends CAD formats through a
 * quality dialog before conversion and converts all other files directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.DataExchange;
using ELNERA.Localization;
using ELNERA.XRProjBase;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Editor view for handling model import and listing, applying change to the active EditorProject.
    /// </summary>
    public class LibraryModelView : EditorView
    {
        [SerializeField] private LibraryModelList _modelList;
        [SerializeField] private Button _importButton;

        private ModelLibraryManager _library;

        /// <summary>
        /// The import panel offers only the formats listed in ModelConverterUtils.SupportedFormats.
        /// </summary>
        private readonly ExtensionFilter[] _filters =
            {new ExtensionFilter("Convert Files", ModelConverterUtils.SupportedFormats)};

        /// <summary>
        /// Zenject calls this method to supply the manager before Start uses it.
        /// </summary>
        [Inject]
        public void Constructor(ModelLibraryManager library)
        {
            _library = library;
        }

        private void Start()
        {
            _importButton.onClick.AddListener(ImportModelDialog);
            
            _library.OnFileAdded += AddModel;
            _library.OnFileRemoved += RemoveModel;

            _library.OnConversionError += ModelConvert_Error;
            _library.OnConversionProgress += ModelConvert_ProgressUpdated;
            _library.OnFileConverted += ModelConverted;
            
            // Models already in the library are added after subscribing, so later additions arrive
            // through OnFileAdded.
            foreach (var data in _library.Files.Values)
            {
                AddModel(data);
            }
        }

        public IEnumerable<LibraryModelItem> GetModels()
        {
            // Returns the list view itself as the sequence of items, relying on the list being
            // enumerable over its LibraryModelItem entries.
            return _modelList;
        }
        
        #region Input

        private void ImportModelDialog()
        {
            var loadedModelFiles = FileBrowser.OpenFilePanel("Select", "ModelFolder", _filters, true);

            foreach (var element in loadedModelFiles)
            {
                ConvertFile(element);
            }
        }

        #endregion

        #region Input handling

        private void AddModel(LibraryModelData data)
        {
            // Duplicate ids are logged and skipped rather than creating a second item.
            if (_modelList.HasItem(data.Id))
            {
                Debug.LogError($"Item {data.Id} was already added");
                return;
            }

            var item = _modelList.AddItem(data);
            if (!data.IsComplete)
            {
                item.BeginOperation("{Text.Converting}");
            }
        }

        private void RemoveModel(LibraryModelData data)
        {
            // Removes by the data's Id directly.
            _modelList.RemoveItem(data.Id);
        }

        private void ModelConverted(LibraryModelData data)
        {
            if (_modelList.TryGetItem(data.Id, out var item))
            {
                item.CompleteOperation();
                item.Refresh();
            }
        }

        /// <summary>
        /// Progress arrives keyed by id rather than by data; unknown ids are ignored.
        /// </summary>
        private void ModelConvert_ProgressUpdated(string id, float progress)
        {
            if (_modelList.TryGetItem(id, out var item))
            {
                item.UpdateOperationProgress(progress);
            }
        }

        private void ModelConvert_Error(ConvertData data)
        {
            // The data name is appended to the message key before localizing the whole string.
            DialogBox.ShowDialog("{Text.Error}".GetLocalizedText(), ("{Text.Conversion.ErrorMessage}: " + data.Name).GetLocalizedText());
        }

        #endregion

        private void ConvertFile(string file)
        {
            // Lower-casing lets upper-case extensions such as ".STEP" match the CAD extension
            // list.
            var extension = System.IO.Path.GetExtension(file).ToLower();

            // For CAD files, the user picks a tessellation quality. Cancel has no action, so
            // choosing it converts nothing.
            if (CadConverter.Extensions.Contains(extension))
            {
                var optionHigh = new DialogButton("{Text.ConversionQuality.High}",
                    () => ConvertToCad(TesselationSettings.High));
                var optionMed = new DialogButton("{Text.ConversionQuality.Med}",
                    () => ConvertToCad(TesselationSettings.Med));
                var optionLow = new DialogButton("{Text.ConversionQuality.Low}",
                    () => ConvertToCad(TesselationSettings.Low));
                var optionCancel = new DialogButton("{Text.Cancel}");
                // The three quality descriptions are listed one per line, with extra line height
                // set through TextMeshPro rich-text tags.
                var quality = "<line-height=125%>{Text.ConversionQuality.Description.Low}\n" +
                              "</line-height=125%>{Text.ConversionQuality.Description.Med}\n" +
                              "{Text.ConversionQuality.Description.High}\n\n";
                DialogBox.ShowDialog("{Text.ConversionQuality.Title}", quality,
                    optionHigh, optionMed, optionLow, optionCancel);
            }
            else
            {
                _library.Convert(file);
            }

            // Local function capturing the file path, so each dialog button converts the same file
            // with its own quality setting.
            void ConvertToCad(TesselationSettings settings)
            {
                _library.ConvertCad(file, settings);
            }
        }

        /// <inheritdoc />
        public override string Id { get; } = "ModelLibrary";
    }
}
