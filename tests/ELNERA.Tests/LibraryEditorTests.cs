/*
 * Exercises the editor's media and model libraries directly, then through the Lobby scene's
 * library views, and checks what each leaves on disk and in each library's Files map.
 * LibraryEditorTests binds each library manager into its own DiContainer, feeds it files written
 * under DataPath/Import, and steps the engine until the asynchronous load or conversion reports
 * back. ProjectsLibraryViewTests opens the editor and works the views through buttons, private
 * fields reached by reflection, queued file-dialog answers and context-menu entries. Several tests
 * reset the engine and resolve a fresh container to check that what was written is read back under
 * the same id.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ELNERA.BaseUnity;
using ELNERA.XRProj;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace ELNERA.Tests
{
    /// <summary>
    /// The editor's libraries, their services bound as EditorSceneInstaller binds them:
    /// media imported, renamed and deleted; a CAD model whose converter is absent.
    /// </summary>
    public class LibraryEditorTests : StandInTest
    {
        /// <summary>
        /// Shared by every Singleton call within one test. xUnit builds a new instance per test, so
        /// bindings never carry from one test to the next.
        /// </summary>
        private readonly DiContainer _container = new DiContainer();

        public LibraryEditorTests()
        {
            // The player's start: the JSON settings are set before the first scene.
            RuntimeInitializeOnLoadMethodAttribute.InvokeAll(RuntimeInitializeLoadType.BeforeSceneLoad);
        }

        public override void Dispose()
        {
            // The property is static, so it is cleared before the base teardown. Otherwise the
            // settings applied by the constructor's initializers would outlive this test.
            Newtonsoft.Json.JsonConvert.DefaultSettings = null;
            base.Dispose();
        }

        private string Source(string name, byte[] bytes)
        {
            // For example, Source("logo.png", bytes) writes <DataPath>/Import/logo.png and returns
            // that path for an import call. The folder is created first because File.WriteAllBytes
            // does not create directories.
            var path = Path.Combine(DataPath, "Import", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
            return path;
        }

        private static byte[] Wav()
        {
            // ToArray is read in the return expression, before the using declarations dispose the
            // writer and the stream at the method's end.
            using var stream = new MemoryStream();
            using var w = new BinaryWriter(stream);
            // Builds a 48-byte PCM WAV: a 44-byte header followed by 4 bytes of sample data.
            // BinaryWriter writes every number little-endian, as the format requires.
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts every byte after its own 8-byte header: 4 ("WAVE") + 24 (the
            // fmt chunk with its header) + 8 (the data chunk header) = 36, plus 4 data bytes = 40.
            w.Write(36 + 4);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            // The fmt chunk body is 16 bytes: format 1 (PCM), 1 channel, 8000 Hz, byte rate 16000
            // (8000 samples × 1 channel × 2 bytes), block align 2 and 16 bits per sample.
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(4);
            // Two 16-bit samples fill the 4 data bytes declared above: silence, then 16384, which
            // is half of full scale.
            w.Write((short)0); w.Write((short)16384);
            return stream.ToArray();
        }

        /// <summary>As EditorSceneInstaller's SingletonBinding.</summary>
        private T Singleton<T>() where T : Component
        {
            // The manager can be resolved by its interfaces and by its concrete type. It is
            // created on a new GameObject grouped under a "[SINGLETONS]" parent, and the Resolve
            // call below returns that single instance.
            _container.BindInterfacesAndSelfTo<T>().FromNewComponentOnNewGameObject()
                .UnderTransformGroup("[SINGLETONS]").AsSingle().NonLazy();
            return _container.Resolve<T>();
        }

        private static void StepUntil(Func<bool> done)
        {
            // The loop takes at most 600 frames with a sleep of at least 1 ms each, so background
            // file work gets at least about 0.6 s of real time. The final assert turns a hang into
            // a failure instead of a blocked test.
            for (var i = 0; i < 600 && !done(); i++)
            {
                StandInEngine.Step();
                System.Threading.Thread.Sleep(1);
            }

            Assert.True(done());
        }

        [Fact]
        public void MediaIsImportedLoadedRenamedAndDeleted()
        {
            var library = Singleton<MediaLibraryManager>();
            var removed = 0;
            // Counts OnFileRemoved calls, so the removal below can be checked to raise the event
            // exactly once.
            library.OnFileRemoved += _ => removed++;
            string error = null;

            // All three imports write to the one shared error variable, so the assert that follows
            // only shows that the .txt import reported "NotSupported".
            library.AddMedia(Source("logo.png", new Texture2D(4, 2).EncodeToPNG()), e => error = e);
            library.AddMedia(Source("beep.wav", Wav()), e => error = e);
            library.AddMedia(Source("notes.txt", new byte[] { 1 }), e => error = e);
            // Waits until every entry in Files is loaded. The .png and .wav entries are then found
            // by extension.
            StepUntil(() => library.Files.Values.All(f => f.IsLoaded));

            Assert.Equal("NotSupported", error);
            var image = library.Files.Values.Single(f => f.Path.EndsWith(".png"));
            var audio = library.Files.Values.Single(f => f.Path.EndsWith(".wav"));
            Assert.IsType<ImageAsset>(image.Asset);
            Assert.IsType<AudioAsset>(audio.Asset);

            // Renaming to a bare "beep" is expected to keep the file's own extension, which gives
            // beep.png.
            library.Rename(image.Id, "beep");
            Assert.Equal("beep.png", Path.GetFileName(image.Path));
            // The name "beep.png" is already taken by the image. The test expects the name to be
            // kept as given, with its extension, plus a " (1)" suffix, and the file to be moved on
            // disk.
            library.Rename(audio.Id, "beep.png");
            Assert.Equal("beep (1).png", Path.GetFileName(audio.Path));
            Assert.True(File.Exists(audio.Path));

            // The test expects removal to delete the file from disk and to raise OnFileRemoved
            // once.
            library.RemoveFile(audio.Id);
            Assert.False(File.Exists(audio.Path));
            Assert.Equal(1, removed);

            // The library folder is read again at the next start, under the same id.
            StandInEngine.Reset();
            // A new container with no NonLazy binding: the manager is built only on Resolve. Its
            // Files must already hold the one remaining image, under its earlier id and its
            // renamed name.
            var reopened = new DiContainer();
            reopened.BindInterfacesAndSelfTo<MediaLibraryManager>().FromNewComponentOnNewGameObject().AsSingle();
            var file = Assert.Single(reopened.Resolve<MediaLibraryManager>().Files.Values);
            Assert.Equal(image.Id, file.Id);
            Assert.Equal("beep.png", Path.GetFileName(file.Path));
        }

        [Fact]
        public void AGlbIsImportedIntoTheModelLibraryWithAThumbnail()
        {
            var converter = new GameObject("Conversion").AddComponent<ConversionManager>();
            // Bound as an instance so that the model library resolved next can receive this
            // ConversionManager from the container.
            _container.BindInstances(converter);
            var library = Singleton<ModelLibraryManager>();
            LibraryModelData converted = null;
            library.OnFileConverted += data => converted = data;

            // Conversion runs asynchronously; OnFileConverted sets converted once it ends.
            library.Convert(Source("Pump.glb", ModelImportTests.BuildGlb()));
            StepUntil(() => converted != null);

            // The library name drops the .glb extension, while the model view test expects
            // "Pump.glb" as the item's shown name.
            Assert.Equal("Pump", converted.Name);
            Assert.NotNull(converted.Preview);
            Assert.Contains("glb", ModelConverterUtils.SupportedFormats);
            // The converted Path is expected to be a zip archive that holds the model and a
            // preview image as separate entries.
            using (var zip = Ionic.Zip.ZipFile.Read(converted.Path))
            {
                Assert.True(zip.ContainsEntry("model.glb"));
                Assert.True(zip.ContainsEntry("preview.png"));
            }

            // The archive is listed again at the next start.
            StandInEngine.Reset();
            var reopened = new DiContainer();
            // The reopened container needs its own ConversionManager, because the earlier one
            // belonged to the engine state that was reset.
            reopened.BindInstances(new GameObject("Conversion").AddComponent<ConversionManager>());
            reopened.BindInterfacesAndSelfTo<ModelLibraryManager>().FromNewComponentOnNewGameObject().AsSingle();
            var model = Assert.Single(reopened.Resolve<ModelLibraryManager>().Files.Values);
            Assert.True(model.IsComplete);
            Assert.Equal(converted.Id, model.Id);
        }

        [Fact]
        public void ACadFileWhoseConverterIsAbsentEndsInTheLoggedFailure()
        {
            var converter = new GameObject("Conversion").AddComponent<ConversionManager>();
            _container.BindInstances(converter);
            var library = Singleton<ModelLibraryManager>();
            ConvertData failed = null;
            var added = 0;
            // OnFileAdded is counted so the test can show that a failing conversion is still added
            // once before the failure removes it.
            library.OnFileAdded += _ => added++;
            library.OnConversionError += data => failed = data;

            // The body is only the opening line of a STEP file. No converter for it is present
            // here, so the conversion is expected to fail.
            library.ConvertCad(Source("pump.step", Encoding.ASCII.GetBytes("ISO-10303-21;")), ELNERA.DataExchange.TesselationSettings.Low);
            StepUntil(() => failed != null);

            // The file was announced as added, yet Files ends empty and no output file is left
            // behind.
            Assert.Equal(1, added);
            Assert.Equal("pump", failed.Name);
            Assert.Empty(library.Files);
            Assert.False(File.Exists(failed.OutputPath));
            // The log lines take the form "<name> - <stage>", first "Converting" and then "Error
            // on step".
            var log = File.ReadAllText(Path.Combine(Application.persistentDataPath, "ConversionLogs.txt"));
            Assert.Contains("pump - Converting", log);
            Assert.Contains("pump - Error on step", log);

            // A format that no converter reads fails too, and frees the queue's one slot.
            failed = null;
            library.ConvertCad(Source("notes.txt", Encoding.ASCII.GetBytes("notes")), ELNERA.DataExchange.TesselationSettings.Low);
            StepUntil(() => failed != null);
            // After the second failure the converter reports that it is no longer converting.
            Assert.False(converter.IsConverting);
        }
    }
}

namespace ELNERA.Tests
{
    /// <summary>
    /// The editor's library views as the Lobby scene holds them: media listed, searched, sorted,
    /// tagged and deleted together; a model imported through the model view; projects saved,
    /// reopened, imported over one in the library, exported for the web and archived.
    /// </summary>
    public class ProjectsLibraryViewTests : EditorSceneTest
    {
        private static T Field<T>(object target, string name)
        {
            // Walks from the runtime type up through its base types. Private fields of a base
            // class are not returned for a derived type, so each level is searched with
            // DeclaredOnly.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                // The cast throws if the field's value is not a T.
                if (field != null) return (T)field.GetValue(target);
            }

            // Reached when no level declares the field. The exception names the runtime type, not
            // the level where the search stopped.
            throw new MissingFieldException(target.GetType().Name, name);
        }

        [Fact]
        public void MediaImportedThroughTheMediaViewIsListedSearchedAndSorted()
        {
            OpenEditor();
            var view = View<LibraryMediaView>();
            var import = Path.Combine(DataPath, "Import");
            Directory.CreateDirectory(import);
            File.WriteAllBytes(Path.Combine(import, "logo.png"), new Texture2D(4, 2).EncodeToPNG());
            File.WriteAllBytes(Path.Combine(import, "alarm.png"), new Texture2D(2, 2).EncodeToPNG());

            // The queued paths answer the open-file dialog that the import button opens next.
            SFB.StandaloneFileBrowser.QueueAnswer(Path.Combine(import, "logo.png"), Path.Combine(import, "alarm.png"));
            view.ImportButton.onClick.Invoke();
            var library = Container.Resolve<MediaLibraryManager>();
            // Pump runs frames until the condition holds. Both files must be listed and loaded
            // before the list items are read.
            Assert.True(Pump(() => library.Files.Count == 2 && library.Files.Values.All(f => f.IsLoaded)));

            var items = view.MediaList.Items.Values.ToList();
            // The default order is by name, so alarm.png comes before logo.png.
            Assert.Equal(new[] { "alarm.png", "logo.png" }, items.OrderBy(i => i.GetIndex()).Select(i => i.GetName()));
            // The search is expected to match regardless of case: "LOG" keeps logo.png. Filtered
            // items stay in Items and are only deactivated, so visibility is read from activeSelf.
            Field<TMPro.TMP_InputField>(view.MediaList, "_searchInput").text = "LOG";
            Assert.Equal(new[] { "logo.png" }, items.Where(i => i.gameObject.activeSelf).Select(i => i.GetName()));
            // Reversing the sort swaps the two items' indices, and the hidden alarm.png keeps a
            // place in the order.
            Field<UnityEngine.UI.Toggle>(view.MediaList, "_sortReverseToggle").isOn = true;
            Assert.Equal(new[] { "logo.png", "alarm.png" }, items.OrderBy(i => i.GetIndex()).Select(i => i.GetName()));
        }

        private static void Click(Component item)
        {
            // A pointer down followed by a pointer up on the item's EventTrigger stands in for one
            // click. The event data has no EventSystem.
            var trigger = item.GetComponent<UnityEngine.EventSystems.EventTrigger>();
            trigger.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));
            trigger.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(null));
        }

        private static void MenuEntry(Component item, string entry)
        {
            // The item's private menu button opens the shared context menu. Its entries are keyed
            // by name, so an unknown entry throws.
            Field<UnityEngine.UI.Button>(item, "_menuButton").onClick.Invoke();
            ELNERA.XRPlatform.ContextMenuPanel.Instance.ItemList.Items[entry].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }

        [Fact]
        public void MediaItemsAreTaggedFilteredByTagAndDeletedTogether()
        {
            OpenEditor();
            var view = View<LibraryMediaView>();
            var library = Container.Resolve<MediaLibraryManager>();
            // FullName gives the absolute folder path, which the queued dialog answers use.
            var import = Directory.CreateDirectory(Path.Combine(DataPath, "Import")).FullName;
            var files = new[] { "alarm.png", "logo.png", "pump.png" }.Select(n => Path.Combine(import, n)).ToArray();
            foreach (var file in files) File.WriteAllBytes(file, new Texture2D(2, 2).EncodeToPNG());
            SFB.StandaloneFileBrowser.QueueAnswer(files);
            view.ImportButton.onClick.Invoke();
            Assert.True(Pump(() => library.Files.Count == 3 && library.Files.Values.All(f => f.IsLoaded)));
            // Keyed by shown name, which requires the three names to be distinct.
            var items = view.MediaList.Items.Values.ToDictionary(i => i.GetName());
            var window = Object.FindObjectOfType<TagSelectorWindow>(true);
            var tags = window.GetComponentInChildren<TagListView>(true);

            // A new tag, made in the tag window of the logo's menu, marks the logo.
            Click(items["logo.png"]);
            MenuEntry(items["logo.png"], "Tags");
            Assert.True(window.IsVisible);
            // Add opens an edit panel. Saving with the name "Brand" creates the window's only tag,
            // and selecting that tag marks the logo.
            Field<UnityEngine.UI.Button>(window, "_addButton").onClick.Invoke();
            var edit = window.GetComponentInChildren<TagEditPanel>();
            Field<TMPro.TMP_InputField>(edit, "_nameInput").text = "Brand";
            Field<UnityEngine.UI.Button>(edit, "_saveButton").onClick.Invoke();
            Field<UnityEngine.UI.Button>(Assert.Single(tags.Items.Values), "_selectButton").onClick.Invoke();
            Assert.Equal("Brand", Assert.Single(items["logo.png"].GetComponentInChildren<TagMarkView>().Items.Values).Data.Name);
            window.Hide();

            // The list's tag filter shows only the items marked with it.
            Field<UnityEngine.UI.Button>(view.MediaList, "_tagButton").onClick.Invoke();
            Field<UnityEngine.UI.Button>(Assert.Single(tags.Items.Values), "_selectButton").onClick.Invoke();
            Assert.Equal(new[] { "logo.png" }, items.Values.Where(i => i.gameObject.activeSelf).Select(i => i.GetName()));
            // Selecting the tag a second time clears the filter, so all three items are active
            // again after the window hides.
            Field<UnityEngine.UI.Button>(Assert.Single(tags.Items.Values), "_selectButton").onClick.Invoke();
            window.Hide();
            Assert.Equal(3, items.Values.Count(i => i.gameObject.activeSelf));

            // Two items chosen with control held are deleted by one action.
            Click(items["alarm.png"]);
            // A frame runs after each key change, so the held control key is in effect for the
            // click on pump.png and is released afterwards.
            StandInInput.SetKey(KeyCode.LeftControl, true);
            StandInEngine.Step();
            Click(items["pump.png"]);
            StandInInput.SetKey(KeyCode.LeftControl, false);
            StandInEngine.Step();
            Assert.Equal(new[] { "alarm.png", "pump.png" }, view.MediaList.SelectedItems.Select(i => i.GetName()));
            // Deleting from one selected item's menu acts on the whole selection once the warning
            // is confirmed with Yes.
            MenuEntry(items["pump.png"], "Delete");
            DialogButton("{Text.Warning.Yes}").onClick.Invoke();

            Assert.Equal("logo.png", Path.GetFileName(Assert.Single(library.Files.Values).Path));
            Assert.False(File.Exists(items["alarm.png"].Data.Path));
        }

        [Fact]
        public void AModelChosenInTheModelViewsDialogIsConvertedAndListedWithItsThumbnail()
        {
            OpenEditor();
            var view = View<LibraryModelView>();
            var glb = Path.Combine(DataPath, "Import", "Pump.glb");
            Directory.CreateDirectory(Path.GetDirectoryName(glb));
            File.WriteAllBytes(glb, ModelImportTests.BuildGlb());

            SFB.StandaloneFileBrowser.QueueAnswer(glb);
            Field<UnityEngine.UI.Button>(view, "_importButton").onClick.Invoke();
            // The item appears as soon as the import starts, with its operation panel shown while
            // the conversion runs.
            var item = Assert.Single(view.GetModels());
            Assert.True(Field<GameObject>(item, "_operationPanel").activeSelf);
            Assert.True(Pump(() => item.Data.IsComplete && !Field<GameObject>(item, "_operationPanel").activeSelf));

            // The view shows the name with its extension, unlike the library's converted Name.
            Assert.Equal("Pump.glb", item.GetName());
            Assert.NotNull(Field<UnityEngine.UI.RawImage>(item, "_previewImage").texture);
            Assert.True(File.Exists(item.Data.Path));
        }

        /// <summary>The open dialog's button (the buttons of a dialog shown before go at the frame's end).</summary>
        private static UnityEngine.UI.Button DialogButton(string text)
        {
            // Single throws unless exactly one active ButtonFX has this text. The text is a
            // localization key in braces.
            StandInEngine.Step();
            return Object.FindObjectsOfType<ELNERA.XRProjBase.ButtonFX>().Single(b => b.gameObject.activeSelf && b.Text == text).GetButton();
        }

        [Fact]
        public void AProjectSavedFromTheFileMenuIsListedAndReopeningItAsksAboutUnsavedChanges()
        {
            OpenEditor();
            CreateProject("Plant");
            AddObject<ELNERA.XRProjBase.XRObject>("Cube");
            var menu = Object.FindObjectOfType<SceneFileMenuBuilder>();

            // Opens the editor's file menu and clicks its Save entry.
            menu.Target.Open();
            Assert.True(menu.Target.Click("Save"));
            // The item is looked up again on each call, because it may appear only after the save
            // ends.
            SceneFileItem Item() => View<SceneLibraryView>().GetComponentsInChildren<SceneFileItem>(true).SingleOrDefault(i => i.Data?.Name == "Plant");
            Assert.True(Pump(() => !SceneManager.IsSceneDirty && Item() != null));
            var item = Item();
            Assert.True(File.Exists(item.Data.Path));

            // Adding Pump makes the scene dirty again, so Load first asks about the unsaved
            // changes. Until the dialog is answered, Pump is still in the active scene.
            AddObject<ELNERA.XRProjBase.XRObject>("Pump");
            MenuEntry(item, "Load");
            Assert.NotNull(ActiveScene.transform.Find("Pump"));
            // Answering No discards the changes and loads the saved file, which holds Cube but not
            // Pump.
            DialogButton("{Text.Warning.No}").onClick.Invoke();
            Assert.True(Pump(() => ActiveScene != null && ActiveScene.transform.Find("Cube") != null));

            Assert.Null(ActiveScene.transform.Find("Pump"));
            Assert.False(SceneManager.IsSceneDirty);
            Assert.Equal(0.5f, item.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void AProjectImportedOverOneAlreadyInTheLibraryIsKeptAsACopyUnderANewIdAndName()
        {
            OpenEditor();
            CreateProject("Plant");
            // Save returns a UniTask. AsTask gives a Task whose IsCompleted can be polled between
            // frames.
            var saving = SceneManager.Save().AsTask();
            var library = Container.Resolve<XREditorProjectLibrary>();
            Assert.True(Pump(() => saving.IsCompleted && library.Items.Count == 1));
            var original = library.GetLocalFiles().Single();
            var import = Path.Combine(DataPath, "Import", "Plant.xrf");
            Directory.CreateDirectory(Path.GetDirectoryName(import));
            // A byte copy of the saved project, so its id and name match the one already in the
            // library.
            File.Copy(original.Path, import);

            SFB.StandaloneFileBrowser.QueueAnswer(import);
            Field<UnityEngine.UI.Button>(View<SceneLibraryView>(), "_importButton").onClick.Invoke();
            // The dialog about the project already in the library is answered with CreateNew.
            DialogButton("{Text.CreateNew}").onClick.Invoke();
            // Up to 1000 frames with at least 10 ms each, so about 10 s. There is no assert here:
            // the Single call below fails if no copy appeared.
            for (var i = 0; i < 1000 && library.GetLocalFiles().Count() < 2; i++)
            {
                StandInEngine.Step();
                System.Threading.Thread.Sleep(10);
            }

            var copy = library.GetLocalFiles().Single(f => f.Id != original.Id);
            Assert.Equal("Plant (new)", copy.Name);
            Assert.True(File.Exists(copy.Path) && File.Exists(original.Path));
            // The view lists both projects. The copy's name carries the " (new)" suffix.
            Assert.Equal(new[] { "Plant", "Plant (new)" }, View<SceneLibraryView>().GetComponentsInChildren<SceneFileItem>(true)
                .Where(i => i.Data != null).Select(i => i.GetName()).OrderBy(n => n));
        }

        [Fact]
        public void AProjectExportedForTheWebHoldsThePlayerAndItsWebJson()
        {
            OpenEditor();
            CreateProject("Plant");
            AddObject<ELNERA.XRProjBase.XRObject>("Cube");
            // The folder dialog answers an empty folder.
            var folder = Directory.CreateDirectory(Path.Combine(DataPath, "WebExport")).FullName;
            var menu = Object.FindObjectOfType<SceneFileMenuBuilder>();

            // The queued answer is for the folder dialog that the ExportHtml5 entry opens.
            SFB.StandaloneFileBrowser.QueueAnswer(folder);
            menu.Target.Open();
            Assert.True(menu.Target.Click("ExportHtml5"));
            var webJson = Path.Combine(folder, "project", "web.json");
            // web.json is written under a "project" subfolder, and home.html at the folder's root.
            for (var i = 0; i < 300 && !File.Exists(webJson); i++)
            {
                StandInEngine.Step();
                System.Threading.Thread.Sleep(1);
            }

            Assert.True(File.Exists(Path.Combine(folder, "home.html")));
            Assert.Contains("AssetMap", File.ReadAllText(webJson));
            // After the export, the tab of the HTML5 runner window is selected.
            Assert.True(View<Html5RunnerWindow>().Tab.IsSelected);
        }

        [Fact]
        public void AnArchivedProjectIsExportedToTheChosenFileAndLeavesTheLibrary()
        {
            // A project saved earlier into the library's folder.
            using (var zip = new Ionic.Zip.ZipFile())
            {
                // The archive holds only the project's meta entry, as JSON, and a preview PNG. It
                // is saved into the library's Scenes folder before the editor opens, so the
                // library lists it at start.
                zip.AddEntry(ELNERA.XRProjBase.XRFileProject.PROJ_META_ENTRY, Newtonsoft.Json.JsonConvert.SerializeObject(
                    new global::XRProj.Project.XRProjectMeta { Id = "p1", Name = "Plant", DateModified = DateTime.Now }));
                zip.AddEntry(ELNERA.XRProjBase.XRFileProject.PROJ_PREVIEW_ENTRY, new Texture2D(4, 2).EncodeToPNG());
                zip.Save(Path.Combine(FileUtils.GetLocalFolder("Scenes"), "p1.xrf"));
            }

            OpenEditor();
            var library = Container.Resolve<XREditorProjectLibrary>();
            var item = View<SceneLibraryView>().GetComponentsInChildren<SceneFileItem>(true).Single(i => i.Data?.Name == "Plant");
            var project = item.Data;
            var archive = Path.Combine(DataPath, "Archive", "Plant.xrf");
            Directory.CreateDirectory(Path.GetDirectoryName(archive));

            // The queued path answers the save dialog that archiving opens.
            SFB.StandaloneFileBrowser.QueueAnswer(archive);
            item.ArchiveFile();
            // Waits until the library drops the project's id. The asserts then expect the archive
            // at the chosen path and the library's file deleted.
            for (var i = 0; i < 300 && library.Items.ContainsKey(project.Id); i++)
            {
                StandInEngine.Step();
                System.Threading.Thread.Sleep(1);
            }

            Assert.True(File.Exists(archive));
            Assert.False(library.Items.ContainsKey(project.Id));
            Assert.False(File.Exists(project.Path));
        }
    }
}
