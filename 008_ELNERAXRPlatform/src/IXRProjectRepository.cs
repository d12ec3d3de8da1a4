/*
 * Async storage backend for projects. It lists storages and paged projects, downloads and uploads
 * project bytes and previews, and deletes projects, each scoped by storage id. Project transfers
 * accept a progress callback and an ICancelableOperation. By default ListProjects asks for page 0
 * with a page size of int.MaxValue.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ELNERA.XRPlatform {
    public interface IXRProjectRepository {
        UniTask<List<ProjectRepository>> ListStorages();

        UniTask<ProjectsPage> ListProjects(string storageId, int pageSize = int.MaxValue, int page = 0);
        
        UniTask<byte[]> DownloadProject(string storageId, string id, 
            OnDownloadUpdate onDownloadUpdate = null, ICancelableOperation cancelableOperation = null);
        
        UniTask<byte[]> DownloadPreview(string storageId, string id);

        UniTask UploadProject(string storageId, ELNERA.XRProjBase.XRFileProject proj,
            byte[] content, OnProgressCallback onProgress = null, ICancelableOperation cancelableOperation = null);
        
        UniTask UploadPreview(string storageId, string id, byte[] content);
        
        UniTask DeleteProject(string storageId, string id);
    }
}
