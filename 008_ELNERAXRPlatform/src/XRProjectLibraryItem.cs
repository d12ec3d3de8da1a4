/*
 * Holds one project entry: an optional local file, optional server metadata and an optional
 * running operation. Setting any of these raises OnDataUpdate. Statuses compare modification dates
 * between the two sides, and the preview is picked from them.
 */
using ELNERA.XRProjBase;
using JetBrains.Annotations;
using System;
using UnityEngine;
using UnityEngine.Events;
namespace ELNERA.XRPlatform {
public class XRProjectLibraryItem {
    private XRFileProject _localFile;
    [CanBeNull]
    public XRFileProject LocalFile {
        get => _localFile;
        set {
            _localFile = value;
            NotifyDataChanged();
        }
    }

    private IXRProjectFileOperation _ongoingOperation;
    public IXRProjectFileOperation OnGoingOperation {
        get => _ongoingOperation;
        set { 
            _ongoingOperation = value;
            NotifyDataChanged();
        }
    }
    public bool HasOngoingOperation => OnGoingOperation != null;
    public XRFileStatus LocalStatus => GetStatus(LocalFile, ServerMeta);
    public XRFileStatus CloudStatus => GetStatus(ServerMeta, LocalFile);
    private XRProjectServerMeta _meta;
    public XRProjectServerMeta ServerMeta {
        get => _meta;
        set {
            // Assigning the same reference does not notify.
            if(_meta==value) return;
            _meta = value;
            NotifyDataChanged();
        }
    }
    public UnityEvent OnDataUpdate   { get; } = new UnityEvent();

    private Texture2D _serverPreview;
    public Texture2D Preview => GetPreview();
    /// <summary>
    /// The server value comes first; the local file is used only when there is no server metadata.
    /// </summary>
    [CanBeNull] public string Id        => ServerMeta?.Id ?? LocalFile?.Id;
    [CanBeNull] public string Name      => ServerMeta?.Name ?? LocalFile?.Name;
    public DateTime ServerDate          => ServerMeta.DateModified;
    public DateTime LocalDate           => LocalFile.DateModified;
    public string Extension             => ServerMeta?.Extension ?? LocalFile?.Extension;

    public void SetPreview(Texture2D preview) {
        _serverPreview = preview;
        NotifyDataChanged();
    }
    public void NotifyDataChanged() => OnDataUpdate?.Invoke();
    private static XRFileStatus GetStatus(IXRProjectMeta meta1, IXRProjectMeta meta2) {
        // No meta on this side gives None; a missing other side or a date that is not older gives
        // UpToDate. Example: local modified before server makes LocalStatus Outdated and
        // CloudStatus UpToDate.
        if(meta1 == null) return XRFileStatus.None;
        return meta2 == null ? XRFileStatus.UpToDate : 
               meta1.DateModified < meta2.DateModified ? XRFileStatus.Outdated : 
               XRFileStatus.UpToDate;
    }
    private Texture2D GetPreview() {
        switch(LocalStatus){
            case XRFileStatus.None:
                //Local preview does not exists, return server preview
                return _serverPreview;
            case XRFileStatus.UpToDate:
                //Local preview exists, but there are no newer version to override the local version
                if(CloudStatus is XRFileStatus.Outdated or XRFileStatus.None)
                    return _localFile.PreviewImage != null ? _localFile.PreviewImage : _serverPreview;
                break;
        }
        // In every other case, such as an outdated local copy or equal dates, the server preview
        // wins and the local preview is the fallback.
        return _serverPreview != null ? _serverPreview : _localFile?.PreviewImage;
    }
}
}
