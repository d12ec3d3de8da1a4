/*
 * Forwards storage listing, project upload, download and deletion, preview download and project
 * listing to an injected repository. Upload is the only method with extra logic: it sends the
 * project content and then the preview image as PNG. Cancellation is checked before each of these
 * two steps, so a cancel made during the content upload skips the preview.
 */
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace ELNERA.XRPlatform
{
    public class XRProjectRepositoryService : IXRProjectRepositoryService
    {
        /// <summary>
        /// Zenject fills this field, and every method here calls it, so it must be bound before any
        /// call.
        /// </summary>
        [Inject] private IXRProjectRepository _repository;

        public async UniTask<List<ProjectRepository>> ListStorage() => await _repository.ListStorages();

        public async UniTask UploadProject(string storageId, XRFileProject proj, byte[] content, OnProgressCallback onProgress = null, ICancelableOperation cancelableOperation = null)
        {
            if (cancelableOperation == null || !cancelableOperation.CancellationRequested)
                await _repository.UploadProject(storageId, proj, content, onProgress, cancelableOperation);
            // The preview is sent only when the project has a preview image, under the project's
            // Id.
            if ((cancelableOperation == null || !cancelableOperation.CancellationRequested) && proj.PreviewImage != null)
                await _repository.UploadPreview(storageId, proj.Id, proj.PreviewImage.EncodeToPNG());
        }

        public async UniTask<byte[]> DownloadProject(string storageId, string id, OnDownloadUpdate onDownloadUpdate = null, ICancelableOperation cancelableOperation = null) =>
            await _repository.DownloadProject(storageId, id, onDownloadUpdate, cancelableOperation);

        public UniTask DeleteProject(string storageId, string id) => _repository.DeleteProject(storageId, id);

        /// <summary>
        /// The downloaded preview bytes become an ARGB32 texture through CreateTexture.
        /// </summary>
        public async UniTask<Texture2D> DownloadPreview(string storageId, string id) =>
            (await _repository.DownloadPreview(storageId, id)).CreateTexture(TextureFormat.ARGB32);

        public UniTask<ProjectsPage> ListProjects(string storageId) => _repository.ListProjects(storageId);
    }
}
