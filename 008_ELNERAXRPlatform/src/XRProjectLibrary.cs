/*
 * Keeps one dictionary of project items, keyed by id, that merges the project list of a selected
 * cloud repository with project files held on the device. A refresh first fetches the repository
 * list and corrects the selection, then lists that repository's projects and reconciles them with
 * existing items in RefreshComplete. Downloads and uploads run as coroutines, and each sets the
 * item's OnGoingOperation so listeners can read progress and request cancellation. Write
 * operations go through HasWriteAccess. Blackboard shows a canvas broadcast texture and toggles a
 * fullscreen view by moving itself to the canvas root.
 */
using Cysharp.Threading.Tasks;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using JetBrains.Annotations;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;
using static ELNERA.XRProjBase.ZipUtils;
using Ionic.Zip;
namespace ELNERA.XRPlatform {
/// <summary>
/// The <see cref="XRProjectLibrary"/> behaves like a library of <see cref="XRProjectLibraryItem"/>, combining local and server information.
/// </summary>
[DefaultExecutionOrder(-1)]
public class XRProjectLibrary : MonoBehaviour, IXRProjectLibrary, IEnumerable<XRProjectLibraryItem>
{
    /// <summary>
    /// Even when set, the refresh on Awake also needs network reachability and a non-local license.
    /// </summary>
    [SerializeField] bool _refreshOnAwake         = true;
    [SerializeField] bool _canWriteToRepository = true;
        
    private UserManager _userManager;
    protected IDialogBox DialogService;
    private IXRProjectRepositoryService _repoService;
    /// <summary>
    /// All four conditions must hold, so this is false whenever local storage is selected.
    /// CloudDelete and Upload check it before sending any request.
    /// </summary>
    public  bool HasWriteAccess => _canWriteToRepository && !LocalIsSelected &&  _userManager.IsLoggedIn && CurrentRepository.AccessLevel == StorageAccessLevel.Full;
    private LicenseManager _license;
    /// <summary>
    /// Library items by Id.
    /// </summary>
    public Dictionary<string, XRProjectLibraryItem> Items { get; } = new Dictionary<string, XRProjectLibraryItem>();
    /// <summary>
    /// Library items by Id.
    /// </summary>
    public XRProjectLibraryItem this[string id] => Items.TryGetValue(id, out XRProjectLibraryItem item) ? item : null;
    /// <summary>
    /// Called when a new item is added to the library<para/>
    /// Parameters: <see cref="XRProjectLibraryItem"/> added
    /// </summary>
    public UnityEvent<XRProjectLibraryItem> OnAdd { get; } = new GenericEvent<XRProjectLibraryItem>();
    /// <summary>
    /// Called when an item is removed from the library<para/>
    /// Parameters: string Id of removed item
    /// </summary>
    public UnityEvent<string> OnRemove { get; } = new GenericEvent<string>();
    /// <summary>
    /// Called when a library refresh starts<para/>
    /// No parameters
    /// </summary>
    public UnityEvent OnBeginRefresh { get; } = new UnityEvent();
    /// <summary>
    /// Called when a library refresh is complete or finished<para/>
    /// No parameters
    /// </summary>
    public UnityEvent OnRefresh { get; } = new UnityEvent();
    /// <summary>
    /// Called when all the repositories are updated after a refresh<para/>
    /// No Params
    /// </summary>
    public UnityEvent OnUpdateRepositoriesList { get; } = new UnityEvent();

    /// <summary>
    /// The repository where <see cref="XRProjectLibrary"/> items are being pulled and pushed.
    /// </summary>
    private ProjectRepository CurrentRepository => Repositories.FirstOrDefault(repo => repo.Id == _selectedRepository);
    /// <summary>
    /// The repository where <see cref="XRProjectLibrary"/> items are being pulled and pushed.
    /// </summary>
    public string SelectedRepository
    {
        get => _selectedRepository;
        set => Internal_SetSelectedStorage(value);
    }
    /// <summary>
    /// True, when selected storage is null or empty. <para/> 
    /// The <see cref="XRProjectLibraryItem"/> will be pulled from the local storage in this case.
    /// </summary>
    private bool LocalIsSelected => _selectedRepository.IsNullOrEmpty();
    /// <summary>
    /// A null or empty value means local storage.
    /// </summary>
    private string _selectedRepository;
    /// <summary>
    /// List of where pull and push requests are sent.
    /// </summary>
    public List<ProjectRepository> Repositories { get; private set; }
    /// <summary>
    /// Awake reads _license, so this injection must have run before Awake.
    /// </summary>
    [Inject]
    public void Constructor(IXRProjectRepositoryService repoService, UserManager userManager, IDialogBox dialogService, LicenseManager license)
    {
        _repoService  = repoService;
        _userManager  = userManager;
        _license      = license;
        DialogService = dialogService;
    }
    protected virtual void Awake()
    {
        if (_refreshOnAwake && Application.internetReachability != NetworkReachability.NotReachable && !_license.IsLocal) 
            Refresh();
    }
    /// <summary>
    /// Repositories are fetched first because that step can change the selection that the project
    /// listing reads. If the storage listing fails, it is reported inside and the project listing
    /// still runs with the previous selection.
    /// </summary>
    public async void Refresh() {
        OnBeginRefresh?.Invoke();
        await RefreshStorageList();
        RefreshProjectList();
    }

    /// <summary>
    /// Only the project list is re-fetched, and the value is not checked against Repositories.
    /// </summary>
    private void Internal_SetSelectedStorage(string value) {
        OnBeginRefresh?.Invoke();
        _selectedRepository = value;
        RefreshProjectList();
    }
    /// <summary>
    /// A selection missing from the new list becomes the first repository's id. For example, a
    /// selected "b" with the list [a, c] becomes "a". On a RestException, Repositories keeps its
    /// previous value.
    /// </summary>
    private async UniTask RefreshStorageList() {
        try {
            Repositories = await _repoService.ListStorage();
            // An empty Repositories list with a cloud id selected that isn't in it falls back to
            // local storage.
            if(!LocalIsSelected && Repositories.All(s => s.Id != SelectedRepository))
                _selectedRepository = Repositories.FirstOrDefault()?.Id;
            OnUpdateRepositoriesList.Invoke();
        }
        catch(RestException e) {
            RefreshError(e);
            return;
        }
    }
    /// <summary>
    /// A null selection feeds an empty page to RefreshComplete, which strips server data from every
    /// item and keeps only those with a local file.
    /// </summary>
    private async void RefreshProjectList() {
        if(SelectedRepository == null) {
            RefreshComplete(new ProjectsPage() { Files = Array.Empty<XRProjectServerMeta>() });
            return;
        }

        try {
            var page = await _repoService.ListProjects(SelectedRepository);
            RefreshComplete(page);
        }
        catch(RestException e) {
            RefreshError(e);
            return;
        }
    }

    /// <summary>
    /// Runs as a coroutine, with OnDownloadError handed to ToRestRoutine as the RestException
    /// handler.
    /// </summary>
    public void Download(string id) => StartCoroutine(Internal_DownloadAsync(id).ToRestRoutine(OnDownloadError));
    /// <summary>
    /// Returns true only when the id is known and the item currently has a local file.
    /// </summary>
    public bool TryGetFile(string id, out XRFileProject file) {
        if(!Items.TryGetValue(id, out XRProjectLibraryItem item)) {
            file = null;
            return false;
        }
        file = item.LocalFile;
        return file != null;
    }

    /// <summary>
    /// Deletes the project from the current storage.
    /// </summary>
    public async void CloudDelete(string id) {
        if(!HasWriteAccess)
            throw new UnauthorizedAccessException("Your user cannot delete files");

        await _repoService.DeleteProject(SelectedRepository, id);
        // An item with a local file stays in Items with only that file, one without is removed;
        // OnRemove fires either way.
        Items[id].ServerMeta = null;
        if(Items[id].LocalFile == null)
            Items.Remove(id);
        OnRemove.Invoke(id);
    }
    public void LocalDelete(string id) {
        // Only physical files are deleted from disk. For other file kinds, nothing happens and the
        // item is kept.
        if(Items[id].LocalFile is PhysicalXRFileProject physicalFile) {
            File.Delete(physicalFile.Path);
            RemoveLocalFile(id);
        }
    }
                            
    /// <summary>
    /// The permission failure throws synchronously, before any coroutine starts, unlike request
    /// failures, which reach OnUploadError.
    /// </summary>
    public void Upload(string id) {
        if(!HasWriteAccess)
            throw new UnauthorizedAccessException("Your user cannot upload files");
        StartCoroutine(Internal_UploadAsync(id).ToRestRoutine(OnUploadError));
    }
    public void DownloadPreview(string id) {
        if(!Items.TryGetValue(id, out XRProjectLibraryItem item))
            throw new KeyNotFoundException(nameof(id));

        // The downloaded preview goes to item.SetPreview. Failures are only logged, with no
        // dialog.
        StartCoroutine(_repoService.DownloadPreview(SelectedRepository, id).ToRestRoutine(item.SetPreview, Debug.LogException));
    }

    /// <summary>
    /// OnAdd fires only for a new id. A local file for an item already listed by the server just
    /// fills in that item.
    /// </summary>
    protected virtual void AddLocalFile(XRFileProject localFile) {
        var item = Get(localFile.Id, out bool created);
        item.LocalFile = localFile;
        if(created) OnAdd.Invoke(item);
    }

    /// <summary>
    /// An unknown id throws KeyNotFoundException. The item leaves Items, with OnRemove, only when
    /// its Id is null or empty.
    /// </summary>
    protected virtual void RemoveLocalFile(string id) {
        var item   = Items[id];
        item.LocalFile = null;
        if(string.IsNullOrEmpty(item.Id)) {
            Items.Remove(id);
            OnRemove?.Invoke(id);
        }
    }
    private async UniTask Internal_DownloadAsync(string id) {
        var libItem     = Items[id];
        // The operation object carries progress and the cancellation flag that the catch below
        // checks.
        var downloadOp = new XRProjectDownloadOperation();
        libItem.OnGoingOperation = downloadOp;
            
        try {
            var content = await _repoService.DownloadProject(SelectedRepository, id, size=> {
                // Progress is the received byte count over the server-reported size. For example,
                // 2,500,000 of 5,000,000 bytes gives 0.5.
                float progress = (float)size/(float)libItem.ServerMeta.Size;
                downloadOp.Progress = progress;
                libItem.NotifyDataChanged();
            }, downloadOp);
            // Decompress is an override point; the base version returns the bytes unchanged.
            content = await Decompress(libItem, content);
            AddLocalFile(CreateFile(id, libItem.Extension, content));
        }
        catch(RestException e) {
            // A RestException caused by a requested cancellation is swallowed; any other is
            // rethrown to the ToRestRoutine error handler.
            if(!downloadOp.CancellationRequested) 
                throw e;
        }
        finally {
            // Clearing in finally ends the operation on success, cancellation or failure alike.
            libItem.OnGoingOperation = null;
        }
    }
    protected virtual async UniTask<byte[]> Decompress(XRProjectLibraryItem item, byte[] projectContent) {
        return projectContent;
    }
    /// <summary>
    /// Upload has two phases, compress and send, and each has its own operation object. A null
    /// result from compression means it was cancelled, so nothing is sent. With no local file, it
    /// returns without doing anything.
    /// </summary>
    private async UniTask Internal_UploadAsync(string id) {
        var item       = Items[id];
        var localFile  = item.LocalFile;
        if(localFile == null) return;
        var data = await CompressData();
        if(data != null)
            await UploadData();
        async UniTask<byte[]> CompressData() {
            var compressOp = new XRProjectCompressOperation();
            item.OnGoingOperation = compressOp;
            var content = await CompressFile(localFile, async (sender, args) =>{
                // DotNetZip stops saving when args.Cancel is set, which makes a cancel request
                // take effect during compression.
                if(compressOp.CancellationRequested) {
                    args.Cancel = true; 
                }
                // The handler is raised on the pool thread, so it returns to the main thread
                // before touching the operation and item.
                await UniTask.SwitchToMainThread();
                // Events with zero total bytes give 0/0 = NaN, and these are skipped rather than
                // reported.
                var progress = (float)args.BytesTransferred / args.TotalBytesToTransfer;
                if(!float.IsNaN(progress)) {
                    compressOp.Progress = progress;
                    item.NotifyDataChanged();
                }
            });
            item.OnGoingOperation = null;
            if(compressOp.CancellationRequested)
                return null;
            return content;
        }
        async UniTask UploadData() {
            var uploadOp = new XRProjectUploadOperation();
            item.OnGoingOperation = uploadOp;
            try {
                await _repoService.UploadProject(SelectedRepository, localFile, data, progress =>{
                    uploadOp.Progress = progress;
                    item.NotifyDataChanged();
                }, uploadOp);
                // Size is the compressed length, which later downloads use as the progress
                // divisor.
                item.ServerMeta = new XRProjectServerMeta() {
                    Id           = id,
                    DateModified = localFile.DateModified,
                    Extension    = localFile.Extension,
                    Name         = localFile.Name,
                    Size         = data.Length
                };
            }
            catch(RestException e) {
                if(!uploadOp.CancellationRequested) 
                    throw e;
            }
            finally {
                item.OnGoingOperation = null;
            }
        }
    }
    /// <summary>
    /// Reads the project stream as a zip archive and re-saves it to memory at best compression.
    /// Both using blocks dispose their objects after control is back on the main thread.
    /// </summary>
    private async UniTask<byte[]> CompressFile(XRFileProject proj, EventHandler<SaveProgressEventArgs> saveProgressCallback ) {
        using(var readStream = proj.GetReadStream()) {
            using(var zip = ZipFile.Read(readStream)) {
                //Zipping operation can take some time and should not be run in the main thread.
                await UniTask.SwitchToTaskPool();                
                zip.SaveProgress += saveProgressCallback;
                zip.SetCompressionLevel(Ionic.Zlib.CompressionLevel.BestCompression);
                var content = zip.SaveToMemory();
                zip.SaveProgress -= saveProgressCallback;
                //The operation should be main thread to check for Cancellation and report progress
                await UniTask.SwitchToMainThread();
                return content;
            }
        }        
    }
    public IEnumerator<XRProjectLibraryItem> GetEnumerator() => Items.Values.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    #region Refresh

    /// <summary>
    /// Items whose server id is not in the page lose their ServerMeta if they have a local file,
    /// and are removed otherwise. Items to remove are collected first because the dictionary cannot
    /// change while it is being enumerated. For example, with keys A (local and server), B (server
    /// only) and C (local only) and a page [A, D], A is kept, B is removed, C stays, and D is
    /// created. Neither OnRemove nor OnAdd fires here.
    /// </summary>
    private void RefreshComplete(ProjectsPage projectsPage) {
        var ids = projectsPage.Files;
        var used = new HashSet<string>();
        foreach(var item in Items.Values) {
            var meta = item.ServerMeta;
            //If the project does not exist in the cloud, but there are information in the lib, we should remove or unlink its server-side metadata
            if(ids.Any(projMeta => meta is not null && projMeta.Id == meta.Id)) continue;
            if(item.LocalFile is not null)
                item.ServerMeta = null;
            else
                used.Add(item.Id);
        }
        foreach(var obsolete in used)
            Items.Remove(obsolete);
        foreach(var id in ids) 
            UpdateServerInfo(id);
        OnRefresh?.Invoke();
    }

    /// <summary>
    /// Creates the item if it is absent, without raising OnAdd.
    /// </summary>
    private void UpdateServerInfo(XRProjectServerMeta meta) {
        Get(meta.Id, out _).ServerMeta = meta;
    }

    /// <summary>
    /// Will create or get item with given id from the hash.
    /// </summary>
    private XRProjectLibraryItem Get(string id, out bool created) {
        created = false;
        if(!Items.TryGetValue(id, out XRProjectLibraryItem item)) {
            item = new XRProjectLibraryItem();
            Items.Add(id, item);
            created = true;
        }
        return item;
    }
    private void OnDownloadError(RestException error) {
        DisplayErrorMessage(error);
    }
    private void OnUploadError(RestException error) {
        DisplayErrorMessage(error);
    }
    /// <summary>
    /// OnRefresh also fires on failure, so listeners waiting for a refresh to end are not left
    /// waiting.
    /// </summary>
    private void RefreshError(RestException error) {
        OnRefresh?.Invoke();
        DisplayErrorMessage(error);
    }

    private void DisplayErrorMessage(RestException error) {
        Debug.LogException(error);
        // Both texts are localization keys. For example, error code 404 gives
        // "{Text.Rest.Error.404}".
        DialogService.ShowDialog("{Text.Error}", "{Text.Rest.Error." + error.ErrorCode + "}");
    }
    #endregion

    /// <summary>
    /// The base version builds an in-memory project from the bytes and ignores id and extension.
    /// </summary>
    protected virtual XRFileProject CreateFile(string id, string extension, byte[] content)
    {
        return new VirtualXRFileProject(content);
    }   
}

/// <summary>
/// Displays the canvas broadcast texture in a RawImage and lets a button toggle it between its
/// original place and full-canvas view.
/// </summary>
public class Blackboard : MonoBehaviour
{
    private Transform _originalParent;
    private RectTransform _rectTransform;
    private bool _fullscreenEnable;

    [SerializeField] private Button _fullscreenButton;
    [SerializeField] private Sprite _enableFullscreenImage;
    [SerializeField] private Sprite _disableFullscreenImage;

    [Inject] private BaseVR.CanvasScreen _canvas;

    private Transform _canvasTransform;

    private RawImage _image;


    private void Awake()
    {
        var canvas = GetComponentInParent<Canvas>();
        // The enclosing canvas's transform is where the image moves when fullscreen is enabled.
        _canvasTransform = canvas.GetRectTransform();
        _originalParent = transform.parent;
        _rectTransform = GetComponent<RectTransform> ();
        _image = GetComponent<RawImage>();

        // Each click inverts the current state.
        _fullscreenButton.onClick.AddListener(() => FullScreen(!_fullscreenEnable));

        _image.texture = _canvas.BroadcastTexture;
    }

    private void FullScreen(bool enable)
    {
        if (enable)
        {
            transform.SetParent(_canvasTransform);
            // As the last sibling, it draws above the canvas's other children.
            transform.SetAsLastSibling();
            _canvas.AdjustToScreenAspect();
        }
        else
        {
            transform.SetParent(_originalParent);
            _canvas.ResetAspect();
        }
        // The texture is re-read after the aspect change, so the image shows whatever texture the
        // canvas exposes at that point.
        _image.texture = _canvas.BroadcastTexture;
        // The sprite shows the action the next click will take.
        _fullscreenButton.image.sprite = enable ? _disableFullscreenImage : _enableFullscreenImage;
        _fullscreenEnable = enable;
        // After reparenting, it stretches to fill its new parent.
        _rectTransform.FitToParent();
    }
}
}
