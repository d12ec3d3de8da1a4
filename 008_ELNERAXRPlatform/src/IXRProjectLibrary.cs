/*
 * Enumerable collection of project library items keyed by id, with UnityEvents for add, remove,
 * refresh start and end, and repository-list changes. It tracks a selected repository and write
 * access. It offers per-id download, preview download, upload, local and cloud delete, and lookup
 * of a local file.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace ELNERA.XRPlatform {
    public interface IXRProjectLibrary : IEnumerable<XRProjectLibraryItem> {
        UnityEvent<XRProjectLibraryItem> OnAdd { get; }
        UnityEvent<string> OnRemove { get; }
        UnityEvent OnUpdateRepositoriesList { get; }
        UnityEvent OnBeginRefresh { get; }
        UnityEvent OnRefresh { get; }

        XRProjectLibraryItem this[string id] { get; }
        Dictionary<string, XRProjectLibraryItem> Items { get; }
        
        List<ProjectRepository> Repositories { get; }
        string SelectedRepository { get; set; }
        bool HasWriteAccess { get; }

        void Refresh();
        void Download(string id);
        void DownloadPreview(string id);
        bool TryGetFile(string id, out ELNERA.XRProjBase.XRFileProject file);
        void CloudDelete(string id);
        void LocalDelete(string id);

        void Upload(string id);
    }
}
