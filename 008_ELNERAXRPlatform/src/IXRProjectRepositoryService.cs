/*
 * Project storage contract. Compared with IXRProjectRepository, it lists projects without paging
 * arguments, returns previews as Texture2D instead of bytes and has no preview upload. Every
 * storageId parameter is marked NotNull.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using UnityEngine;

namespace ELNERA.XRPlatform {
    public interface IXRProjectRepositoryService {
        UniTask<ProjectsPage> ListProjects([NotNull] string storageId);
        UniTask<List<ProjectRepository>> ListStorage();
        UniTask UploadProject([NotNull] string storageId, ELNERA.XRProjBase.XRFileProject proj, byte[] content,
            OnProgressCallback onProgress = null, ICancelableOperation cancelableOperation = null);
        UniTask<byte[]> DownloadProject([NotNull] string storageId, string id,
            OnDownloadUpdate onDownloadUpdate = null, ICancelableOperation cancelableOperation = null);
        UniTask DeleteProject([NotNull] string storageId, string id);
        UniTask<Texture2D> DownloadPreview([NotNull] string storageId, string id);
    }
}
