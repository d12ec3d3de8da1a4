/*
 * Manages the editor's single open project: loading, creating, saving, exporting and unloading it,
 * plus a snapshot mechanism for taking objects out of a scene and putting them back. Loads go
 * through BeginLoad, which raises the begin events and creates the ProjectEditor, and end in
 * EndLoad, which applies the sky, activates the scene and raises the loaded and end-async events.
 * Asset imports pass through the GetImporter and OnAssetLoaded overrides, so each imported asset's
 * bytes and record are also written into ProjectEditor. DeleteObjectInfo and NativeReference
 * detach an object subtree by clearing its native pointers and can restore them later. The
 * installer binds the manager as a single instance.
 */
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.XRProj.Events;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using ELNERA.XRProjBase.Layout;
using ELNERA.XRSerializer;
using Ionic.Zip;
using Newtonsoft.Json;
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Snapshot of a subtree that is taken when it is removed from the scene. It holds enough to
    /// put the subtree back in its exact place, or to destroy it for good through Dispose.
    /// </summary>
    public struct DeleteObjectInfo
    {
        public Transform Parent { get; }
        public int SiblingIndex { get; }
        public List<NativeReference> References { get; }
        public Transform Target { get; }

        /// <summary>
        /// Parent, sibling index and references are captured here, at construction. Later restores
        /// use these values, not whatever the hierarchy looks like at restore time.
        /// </summary>
        public DeleteObjectInfo(Transform target)
        {
            Target = target;
            Parent = target.parent;
            SiblingIndex = target.GetSiblingIndex();
            References = CollectReferences(target);
        }

        /// <summary>
        /// Detaches the subtree without destroying it: it is hidden and excluded from saving, has
        /// no parent, and is inactive.
        /// </summary>
        public void RemoveFromHierarchy()
        {
            Target.hideFlags = HideFlags.HideAndDontSave;
            Target.parent = null;
            Target.gameObject.SetActive(false);
        }

        public void RemoveReferences()
        {
            foreach (NativeReference reference in References)
            {
                reference.RemoveReference();
            }
        }

        /// <summary>
        /// References are restored before the hierarchy because RestoreHierarchy calls into the
        /// Transform. That Transform is itself one of the stored references, so its native pointer
        /// must be live first.
        /// </summary>
        public void Undo()
        {
            RestoreReferences();
            RestoreHierarchy();
        }

        public void RestoreReferences()
        {
            foreach (NativeReference reference in References)
            {
                reference.RestoreReference();
            }
        }

        public void RestoreHierarchy()
        {
            Target.hideFlags = HideFlags.None;
            Target.parent = Parent;
            Target.SetSiblingIndex(SiblingIndex);
            Target.gameObject.SetActive(true);
        }

        private static List<NativeReference> CollectReferences(Transform node)
        {
            List<NativeReference> objs = new List<NativeReference>();
            AddReferences(node, objs);
            return objs;
        }

        /// <summary>
        /// Depth-first walk that adds each GameObject before its components and then recurses into
        /// children. A root with one child gives [rootGO, rootTransform, childGO, childTransform].
        /// As a result, References[0] is always the target's own GameObject.
        /// </summary>
        private static void AddReferences(Transform target, List<NativeReference> objs)
        {
            // Null components, such as those from missing scripts, are filtered out so that
            // NativeReference never reads a pointer from null.
            IEnumerable<NativeReference> components = target
            .GetComponents<Component>()
            .Where((comp) => comp != null)
            .Select((comp) => new NativeReference(comp));

            objs.Add(new NativeReference(target.gameObject));
            objs.AddRange(components);

            foreach (Transform child in target)
            {
                AddReferences(child, objs);
            }
        }

        /// <summary>
        /// Only a removed object, whose root native pointer is currently cleared, is destroyed;
        /// the stored pointers are put back first so that DestroyImmediate sees real objects.
        /// </summary>
        public void Dispose()
        {
            // References[0] is the target's GameObject. A zero pointer there means
            // RemoveReferences was called and not undone since.
            if (References[0].Obj.GetNativePointer() == IntPtr.Zero)
            {
                RestoreReferences();
                if (Target != null)
                {
                    GameObject.DestroyImmediate(Target.gameObject);
                }
            }
        }

    }

    /// <summary>
    /// Reaches the private instance-id and cached native pointer fields of UnityEngine.Object
    /// through reflection. This lets a managed wrapper be unlinked from its native object and
    /// relinked later.
    /// </summary>
    public static class NativeObjectUtils
    {
        private static readonly System.Reflection.FieldInfo InstanceIdField =
                typeof(UnityEngine.Object).GetField(
                "m_InstanceID",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance
                );

        private static readonly System.Reflection.FieldInfo CachedPtrField =
                        typeof(UnityEngine.Object).GetField(
                        "m_CachedPtr",
                        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance
                        );

        /// <summary>
        /// Reads the cached pointer field as stored on the wrapper. A wrapper that RemoveReference
        /// has cleared returns IntPtr.Zero.
        /// </summary>
        public static IntPtr GetNativePointer(this UnityEngine.Object obj)
        {
            return (IntPtr)CachedPtrField.GetValue(obj);
        }

        public static void CopyNativeReference(this UnityEngine.Object thisObj, UnityEngine.Object obj)
        {
            SetNativePointer(thisObj, obj.GetNativePointer());
        }

        /// <summary>
        /// Only the managed field is written. The native object itself is not touched by this call.
        /// </summary>
        public static void SetNativePointer(this UnityEngine.Object obj, IntPtr ptr)
        {
            CachedPtrField.SetValue(obj, ptr);
        }

        public static void SetInstanceID(this UnityEngine.Object obj, int instanceID)
        {
            InstanceIdField.SetValue(obj, instanceID);
        }
    }

    /// <summary>
    /// Pairs a Unity object with the native pointer and hide flags it had when the reference was
    /// created, so both can be written back later.
    /// </summary>
    public struct NativeReference
    {
        public UnityEngine.Object Obj { get; }
        public IntPtr Pointer { get; }
        public HideFlags HideFlags { get; }

        public NativeReference(UnityEngine.Object obj)
        {
            Obj = obj;
            Pointer = obj.GetNativePointer();
            HideFlags = obj.hideFlags;
        }

        /// <summary>
        /// Reflects the pointer captured at construction, not the object's current pointer.
        /// </summary>
        public readonly bool IsAlive => Pointer != IntPtr.Zero;

        /// <summary>
        /// Hide flags are set while the pointer is still valid, because the setter needs the native
        /// object. Only after that is the pointer cleared.
        /// </summary>
        public void RemoveReference()
        {
            Obj.hideFlags = HideFlags.HideAndDontSave;
            Obj.SetNativePointer(IntPtr.Zero);
        }

        /// <summary>
        /// This reverses RemoveReference in the opposite order: the pointer is put back first so
        /// the hide-flags setter reaches a live native object.
        /// </summary>
        public void RestoreReference()
        {
            Obj.SetNativePointer(Pointer);
            Obj.hideFlags = HideFlags;
        }
    }

    /// <summary>
    /// Holds the active scene, the ProjectEditor that records asset changes, and the loaded file
    /// project. ActiveProject is simply FileProject seen through the interface.
    /// </summary>
    public class EditorProjectManager : XRFileProjectLoader, IXRProjectManager, IInitializable
    {
        [Inject] private IEventSystem _eventSystem;
        [Inject] private ISelectionManager _selection;
        [Inject] private SkyboxManager _skyManager;

        public XRScene ActiveScene { get; private set; }
        public XRProjectEditor ProjectEditor { get; private set; }
        public string ProjectName
        {
            get => ProjectEditor.Project.Name;
            set => Internal_RenameProject(value);
        }
        public IXRProject ActiveProject => FileProject;
        public PhysicalXRFileProject FileProject { get; set; }

        /// <summary>
        /// Renaming the scene's transform in the hierarchy is routed into a project rename.
        /// </summary>
        public void Initialize()
        {
            _eventSystem.AddListener<HierarchyTransformRenamedEvent>(Internal_OnHierarchySceneRenamed);
        }

        /// <summary>
        /// Any project that is already open is unloaded first, and one Update frame passes before
        /// the new project is assigned and loaded.
        /// </summary>
        public async UniTask LoadProjectAsync(IXRProject project)
        {
            if (ActiveProject != null)
            {
                UnloadProject();
            }

            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);

            // The cast throws InvalidCastException if the project is not a PhysicalXRFileProject;
            // this happens before BeginLoad raises any events.
            FileProject = (PhysicalXRFileProject)project;
            BeginLoad();

            try
            {
                ActiveScene = await LoadAsync(project);

                EndLoad();
            }
            catch (Exception e)
            {
                // On failure the error event is raised, and end-async closes the begin-async event
                // that BeginLoad raised. The exception is then rethrown to the caller.
                _eventSystem.Invoke<EditorSceneLoadErrorEvent>(new EditorSceneLoadErrorEvent(e));
                _eventSystem.Invoke<EditorEndAsyncEvent>();

                throw;
            }
        }

        /// <summary>
        /// This path creates ProjectEditor directly instead of calling BeginLoad, so no begin
        /// events are raised before EndLoad's loaded and end-async events.
        /// </summary>
        public void CreateEmpty(PhysicalXRFileProject fileProject)
        {
            FileProject = fileProject;
            ProjectEditor = new XRProjectEditor(FileProject);
            ActiveScene = XRSceneEditorUtils.CreateEmptyScene(FileProject.Name);
            XRPrefabAsset xrAsset = new XRPrefabAsset((Component)ActiveScene)
            {
                Name = FileProject.Name + ".xrs",
                AssetId = FileProject.Id
            };
            // The scene asset is registered with null content and takes the project's id as its
            // asset id.
            AddManualAsset(xrAsset);

            // Add preview asset
            Texture2D prevText = GameObject.Instantiate(Resources.Load("Images/NoImage_ICON") as Texture2D);
            // A fresh GUID names the preview asset, and its PNG bytes are stored in ProjectEditor
            // alongside the record.
            ImageAsset previewAsset = MediaAsset.Create<ImageAsset>(prevText, GuidUtils.NewGuid(), ActiveScene.name + "_Preview.png");
            ProjectEditor.AddAsset(previewAsset, prevText.EncodeToPNG());
            Assets.Add(previewAsset);

            FileProject.PreviewImage = prevText;
            ActiveScene.PreviewAsset = previewAsset;

            ObjectProcessor?.Process(ActiveScene.transform);
            EndLoad();
        }

        public async UniTask FromModel(PhysicalXRFileProject emptyProj, LibraryModelData modelData)
        {
            FileProject = emptyProj;
            // BeginLoad must come before AddAsset, because the GetImporter override writes into
            // the ProjectEditor that BeginLoad creates.
            BeginLoad();

            ActiveScene = XRSceneEditorUtils.CreateEmptyScene(modelData.Name);
            XRPrefabAsset xrAsset = new XRPrefabAsset((Component)ActiveScene)
            {
                Name = modelData.Name + ".xrs",
                AssetId = FileProject.Id
            };
            AddManualAsset(xrAsset);
            IFileReader fileReader = modelData.GetModelReader(out AssetMetadata meta);
            // Goes through GetImporter, so the model's bytes are stored in ProjectEditor before
            // the import runs.
            XRModelAsset asset = (XRModelAsset)(await AddAsset(fileReader, meta));
            XRModel model = asset.CreateInstance<XRModel>();
            model.name = modelData.NameWithExtension;
            XRSceneEditorUtils.AddObject(ActiveScene, model);

            // Models that have an ExternalAnimator get one scene animation object for each
            // generated animation.
            if (model.TryGetComponent(out ExternalAnimator externalAnimator))
            {
                ExternalAnimationUtils.CreateExternalAnimations(externalAnimator)
                .ForEach((XRAnimation anim) => XRSceneEditorUtils.AddObject(ActiveScene, anim));
            }

            // Add preview asset
            Texture2D previewText = GameObject.Instantiate(modelData.Preview);
            ImageAsset previewAsset = MediaAsset.Create<ImageAsset>(previewText, GuidUtils.NewGuid(), ActiveScene.name + "_Preview.png");
            ProjectEditor.AddAsset(previewAsset, previewText.EncodeToPNG());
            Assets.Add(previewAsset);

            FileProject.PreviewImage = previewText;
            ActiveScene.PreviewAsset = previewAsset;

            ObjectProcessor?.Process(ActiveScene.transform);
            EndLoad();
        }

        private void BeginLoad()
        {
            _eventSystem.Invoke<EditorSceneBeginLoadEvent>();
            _eventSystem.Invoke<EditorBeginAsyncEvent>();
            ProjectEditor = new XRProjectEditor(FileProject);
        }

        private void EndLoad()
        {
            UpdateSky();
            ActiveScene.IsActive = true;
            _eventSystem.Invoke(new ProjectLoadedEvent(ActiveProject, ActiveScene));
            _eventSystem.Invoke(new EditorSceneLoadedEvent(ActiveScene));
            _eventSystem.Invoke<EditorEndAsyncEvent>();
        }

        /// <summary>
        /// Registers an asset that has no file content, in both the project editor and the runtime
        /// asset collection.
        /// </summary>
        private void AddManualAsset(IXRAsset asset)
        {
            ProjectEditor.AddAsset(asset, null);
            Assets.Add(asset);
        }

        public void UpdateSky()
        {
            _skyManager.ApplySky(ActiveScene.Skybox);
        }

        /// <summary>
        /// The unloaded events are raised before ActiveScene and FileProject are nulled, so
        /// listeners still receive the scene and project.
        /// </summary>
        public void UnloadProject()
        {
            _selection.Modify(() => {
                _selection.Clear();
            });
            _eventSystem.Invoke(new EditorSceneUnloadedEvent(ActiveScene));
            _eventSystem.Invoke(new ProjectUnloadedEvent(ActiveProject, ActiveScene));
            Assets.Unload();
            _skyManager.ResetSky();

            ActiveScene = null;
            FileProject = null;

            // Runs after the references are dropped, so assets used only by the old scene can be
            // released.
            Resources.UnloadUnusedAssets();
        }

        public bool TryGetAsset(string id, out IXRAsset asset)
        {
            return Assets.TryFindAsset(id, out asset);
        }

        /// <summary>
        /// An asset whose id is already present is rejected and returns false, leaving
        /// ProjectEditor unchanged.
        /// </summary>
        public bool TryAddAsset(byte[] content, IXRAsset asset)
        {
            if (!Assets.ContainsKey(asset.AssetId))
            {
                ProjectEditor.AddAsset(asset, content);
                Assets.Add(asset);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads another project's scene and returns a new instance of it. ActiveScene and
        /// FileProject are not changed. The finally block raises end-async on both success and
        /// failure.
        /// </summary>
        public async UniTask<XRScene> AddProject(PhysicalXRFileProject proj)
        {
            await UniTask.Delay(100);

            _eventSystem.Invoke<EditorSceneBeginLoadEvent>();
            _eventSystem.Invoke<EditorBeginAsyncEvent>();

            try
            {
                XRPrefabAsset sceneAsset = await Internal_LoadSceneAsset(proj);
                XRScene scene = sceneAsset.CreateInstance<XRScene>();
                _eventSystem.Invoke<EditorSceneLoadedEvent>(new EditorSceneLoadedEvent(scene));

                return scene;
            }
            catch (Exception e)
            {
                _eventSystem.Invoke<EditorSceneLoadErrorEvent>(new EditorSceneLoadErrorEvent(e));
                throw;
            }
            finally
            {
                _eventSystem.Invoke<EditorEndAsyncEvent>();
            }
        }

        public async UniTask<IXRAsset> AddAsset(IFileReader reader, AssetMetadata meta)
        {
            AssetImporter processor = GetImporter(reader, meta);
            return await Internal_LoadAsset(processor);
        }

        /// <summary>
        /// Every import passes through here: the raw bytes are added to ProjectEditor before the
        /// base importer is built.
        /// </summary>
        protected override AssetImporter GetImporter(IFileReader reader, AssetMetadata meta)
        {
            byte[] content = reader.ReadBytes(false);
            ProjectEditor.AddAsset(content, meta);
            return base.GetImporter(reader, meta);
        }

        /// <summary>
        /// Keeps ProjectEditor's record in step with the asset once it has loaded, and then lets
        /// the base class finish.
        /// </summary>
        protected override void OnAssetLoaded(IXRAsset asset)
        {
            ProjectEditor.UpdateAsset(asset);
            base.OnAssetLoaded(asset);
        }

        public async UniTask SaveProject()
        {
            // Stores a copy of the scene's preview texture on the file project rather than the
            // scene's own instance.
            FileProject.PreviewImage = GameObject.Instantiate(ActiveScene.PreviewImage);
            await ProjectEditor.SaveProjectAsync();
            _eventSystem.Invoke(new ProjectSavedEvent(ActiveProject, ActiveScene));
        }

        /// <summary>
        /// Writes the file content first, then refreshes the asset record from the asset object.
        /// </summary>
        public void UpdateAsset(IXRAsset asset, byte[] content, HashSet<string> dependencies = null)
        {
            UpdateAsset(asset.AssetId, content, dependencies);
            ProjectEditor.UpdateAsset(asset);
        }

        public void UpdateAsset(string assetId, byte[] content, HashSet<string> dependencies = null)
        {
            ProjectEditor.UpdateAssetFile(assetId, content, dependencies);
        }

        /// <summary>
        /// Reached through the ProjectName setter and through hierarchy renames. The event carries
        /// both the old and the new name.
        /// </summary>
        private void Internal_RenameProject(string value)
        {
            string oldName = ProjectEditor.Project.Name;
            ProjectEditor.Project.Name = value;
            _eventSystem.Invoke<EditorProjectRenamedEvent>(new EditorProjectRenamedEvent(ProjectEditor.Project, oldName, value));
        }

        private void Internal_OnHierarchySceneRenamed(HierarchyTransformRenamedEvent @event)
        {
            if (@event.Transform.TryGetComponent<XRScene>(out _))
            {
                Internal_RenameProject(@event.NewName);
            }
        }

        /// <summary>
        /// Produces an unpacked web build in location. It resets animated properties and saves the
        /// scene into its asset, saves the whole project to a temporary archive, validates and
        /// extracts that archive, and adds custom layouts. Finally it writes web.json describing
        /// the assets and procedures.
        /// </summary>
        public async UniTask ExportForWeb(string location)
        {
            // Animated properties are reset before saving, so the scene is serialized with its
            // base values rather than a mid-animation state.
            ActiveScene.GetComponentsInChildren<AnimatedObject>(true).ForEach((AnimatedObject obj) => obj.ResetAllProperties());

            SceneSaveData sceneSave = XRSceneEditorUtils.Save(ActiveScene);
            ProjectEditor.UpdateAssetFile(XRSceneEditorUtils.GetAssetId(ActiveScene), sceneSave.Content, sceneSave.Dependencies);

            // Everything already in the destination is removed, so the export holds only this
            // archive's contents.
            FileUtils.ClearDirectoryContents(location);
            string tempPath = Path.GetTempFileName();
            await ProjectEditor.SaveProjectAs(tempPath);
            PhysicalXRFileProject xrProject = new PhysicalXRFileProject(tempPath);
            using (Stream stream = xrProject.GetReadStream())
            {
                using (ZipFile zipFile = ZipFile.Read(stream))
                {
                    foreach (ZipEntry entry in zipFile.Entries)
                    {
                        // Every entry is checked before anything is extracted, so an entry that
                        // resolves outside location stops the export before any file is written.
                        EnsureEntryInsideFolder(location, entry);
                    }
                    zipFile.ExtractAll(location, ExtractExistingFileAction.OverwriteSilently);
                    // Maps each asset id to its file name inside the archive. As with the
                    // procedures map below, ToDictionary throws ArgumentException if two ids
                    // repeat.
                    Dictionary<string, string> map = XRFileProject.GetAssetData(zipFile).Values.ToDictionary((info) => info.Meta.Id, (info) => info.Reader.FileName);

                    // Add procedures
                    Dictionary<string, string> procedures = ActiveScene.GetObjects<XRProcedure>(false)
                        .ToDictionary((p) => p.GetSerializationId(), (p) => p.name);

                    string layoutFolder = Path.Combine(location, "layout");
                    WebData webData = new WebData()
                    {
                        AssetMap = map,
                        Procedures = procedures,
                        CustomCatalog = AddCustomLayoutTemplate(xrProject.CustomCatalogTemplate, layoutFolder, "catalog"),
                        CustomSop = AddCustomLayoutTemplate(xrProject.CustomSopTemplate, layoutFolder, "sop")
                    };
                    // A templates folder that came out of the archive is deleted from the export.
                    string templateDir = Path.Combine(location, "templates");

                    if (Directory.Exists(templateDir))
                    {
                        Directory.Delete(templateDir, true);
                    }

                    string webJson = JsonConvert.SerializeObject(webData);
                    File.WriteAllText(Path.Combine(location, "web.json"), webJson);
                }
            }

            // Deletes the temporary archive, but only after the zip and the stream opened on it
            // are disposed.
            File.Delete(tempPath);
        }

        /// <summary>
        /// Returns false when no template exists. Otherwise it extracts only the entries under
        /// "web/" into path and renames path/web to path/subFolder, so "catalog" gives
        /// layout/catalog. The Directory.Move call throws if the target folder already exists.
        /// </summary>
        private bool AddCustomLayoutTemplate(ILayoutTemplateFile file, string path, string subFolder)
        {
            if (file == null)
            {
                return false;
            }

            using (ZipFile temp = ZipFile.Read(new MemoryStream(file.Content)))
            {
                foreach (ZipEntry entry in temp.Entries)
                {
                    if (entry.FileName.StartsWith("web/"))
                    {
                        EnsureEntryInsideFolder(path, entry);
                        entry.Extract(path);
                    }
                }

                Directory.Move(Path.Combine(path, "web"), Path.Combine(path, subFolder));


                return true;
            }
        }

        /// <summary>
        /// Throws InvalidDataException for any entry whose resolved path lies outside baseDir.
        /// </summary>
        private static void EnsureEntryInsideFolder(string baseDir, ZipEntry entry)
        {
            // The base path is normalized to end with exactly one separator, so that "C:\out" does
            // not also match "C:\outside\...". An empty baseDir means the current directory.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(basePath, entry.FileName));
            // For base "C:\out\", the entry "../x.txt" resolves to "C:\x.txt" and throws. An entry
            // that resolves to "C:\out" itself passes through the second test.
            if (!target.StartsWith(basePath, StringComparison.Ordinal)
                && !string.Equals(target + Path.DirectorySeparatorChar, basePath, StringComparison.Ordinal))
            {
                throw new InvalidDataException($"Archive entry '{entry.FileName}' lies outside the extraction folder.");
            }
        }
    }

    /// <summary>
    /// Serialized to web.json. AssetMap maps asset ids to archive file names, Procedures maps
    /// serialization ids to procedure names, and each flag records whether that custom layout was
    /// exported.
    /// </summary>
    public struct WebData
    {
        public Dictionary<string, string> Procedures { get; set; }
        public Dictionary<string, string> AssetMap { get; set; }
        public bool CustomSop { get; set; }
        public bool CustomCatalog { get; set; }
    }

    public class EditorProjectManagerInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // Binding the interfaces includes IInitializable, so Zenject calls Initialize and the
            // rename listener is registered.
            Container
            .BindInterfacesAndSelfTo<EditorProjectManager>()
            .AsSingle();

            // NonLazy creates the scene manager on its own new GameObject during installation,
            // even if nothing injects it.
            Container
            .Bind<EditorSceneManager>()
            .FromNewComponentOnNewGameObject()
            .AsSingle()
            .NonLazy();
        }
    }
}
