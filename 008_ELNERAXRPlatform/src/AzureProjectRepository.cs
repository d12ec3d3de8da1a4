/*
 * Wraps a remote storage API for XR project files, building every request with the request helpers
 * inherited from APIController. It can list storages, list one page of projects in a storage,
 * download, upload and delete a project, and download or upload its preview image. Project paths
 * take the form "{storageId}/{id}", and preview paths add "/preview". Every request is marked
 * Authenticated. Project transfers also get a one-day timeout and can be cancelled.
 */
using Cysharp.Threading.Tasks;
using ELNERA.XRProjBase;
using System.Collections.Generic;

namespace ELNERA.XRPlatform
{
    public class AzureProjectRepository : APIController, IXRProjectRepository
    {
        /// <summary>
        /// The storage API uses this fixed value as this controller's Name.
        /// </summary>
        public override string Name { get; } = "storage";

        public async UniTask<List<ProjectRepository>> ListStorages() => 
            await CreateRequest("", BestHTTP.HTTPMethods.Get).Authenticated().SendFor<List<ProjectRepository>>();

        /// <summary>
        /// With the defaults of page 0 and a page size of int.MaxValue, one call asks for every
        /// project in the storage as a single page.
        /// </summary>
        public async UniTask<ProjectsPage> ListProjects(string storageId, int pageSize = int.MaxValue, int page = 0) =>
            await CreateRequest(storageId, BestHTTP.HTTPMethods.Get).Authenticated().Configure(req => req.AddPageParams(page, pageSize)).SendFor<ProjectsPage>();

        public async UniTask<byte[]> DownloadProject(string storageId, string id, OnDownloadUpdate onDownloadUpdate = null, ICancelableOperation cancelableOperation = null) =>
            await CreateRequest($"{storageId}/{id}", BestHTTP.HTTPMethods.Get)
                .OnDownloadUpdate(onDownloadUpdate)
                .Authenticated()
                .WithTimeout(System.TimeSpan.FromDays(1))
                .WithCancellation(cancelableOperation)
                .Download();

        /// <summary>
        /// This goes through Internal_CreateDownload with no progress callback, and unlike
        /// DownloadProject it sets no timeout and no cancellation.
        /// </summary>
        public async UniTask<byte[]> DownloadPreview(string storageId, string id) => await Internal_CreateDownload($"{storageId}/{id}/preview");

        /// <summary>
        /// The request is a multipart form: the raw bytes go in "file", along with the project's
        /// name, extension and modified date. The "O" round-trip format writes the date as ISO 8601
        /// and keeps its DateTimeKind.
        /// </summary>
        public async UniTask UploadProject(string storageId, XRFileProject proj, byte[] content, OnProgressCallback onProgress = null, ICancelableOperation cancelableOperation = null) =>
            await CreateRequest($"{storageId}/{proj.Id}", BestHTTP.HTTPMethods.Post)
                .Multipart()
                .WithBinaryData("file", content)
                .WithField("displayName", proj.Name)
                .WithField("extension", proj.Extension)
                .WithField("modifiedDate", proj.DateModified.ToString("O"))
                .WithCancellation(cancelableOperation)
                .OnUploadProgress(onProgress)
                .WithTimeout(System.TimeSpan.FromDays(1))
                .Authenticated()
                .Send();

        /// <summary>
        /// Unlike UploadProject, this request is not marked Multipart. It is addressed by the file
        /// id rather than by a project object.
        /// </summary>
        public async UniTask UploadPreview(string storageId, string fileId, byte[] content) =>
            await CreateRequest($"{storageId}/{fileId}/preview", BestHTTP.HTTPMethods.Post)
                .WithBinaryData("file", content)
                .Authenticated()
                .Send();

        public async UniTask DeleteProject(string storageId, string id) =>
            await CreateRequest($"{storageId}/{id}", BestHTTP.HTTPMethods.Delete)
                .Authenticated()
                .Send();

        /// <summary>
        /// This is the shared GET-and-download path for the preview endpoint, with optional
        /// download progress.
        /// </summary>
        private async UniTask<byte[]> Internal_CreateDownload(string action, OnProgressCallback onProgress = null) =>
            await CreateRequest(action, BestHTTP.HTTPMethods.Get).OnDownloadProgress(onProgress).Authenticated().Download();
    }
}
