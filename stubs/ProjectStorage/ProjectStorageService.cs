// Stand-in for the project storage service (the cloud storage that AzureProjectRepository reaches at
// RestInstaller's API address + /v1/storage), which cannot be had: a small working replacement on this
// machine that keeps the uploaded projects and their previews in a folder.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ProjectStorage
{
    /// <summary>
    /// Answers the storage requests at its address (on the port of the licence service's stand-in,
    /// whose other paths it leaves to that stand-in): GET lists the storages; GET {storage} a page of
    /// its projects (query Page, Size); POST {storage}/{id} a multipart upload (file, displayName,
    /// extension, modifiedDate); GET and DELETE {storage}/{id}; POST and GET {storage}/{id}/preview.
    /// A request without a bearer token is refused; any token is taken as it comes. Each storage is a
    /// sub-folder of the folder (storage.json holds its name and access level), each project a
    /// sub-folder of its storage (meta.json, file, preview).
    /// </summary>
    public sealed class ProjectStorageService : IDisposable
    {
        private const string StorageMeta = "storage.json", ProjectMeta = "meta.json", ProjectFile = "file", PreviewFile = "preview";

        private readonly HttpListener _listener = new HttpListener();

        /// <param name="url">The storage address: the API address + "/v1/storage".</param>
        /// <param name="folder">Where the storages and their files are kept.</param>
        public ProjectStorageService(string url, string folder)
        {
            Url = url.TrimEnd('/');
            Folder = Directory.CreateDirectory(folder).FullName;
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            _ = AcceptLoop();
        }

        public string Url { get; }
        public string Folder { get; }

        /// <summary>Makes a storage, if it is not there yet; access levels are those of ProjectRepository (None, ReadOnly, Full).</summary>
        public void AddStorage(string id, string name, string accessLevel = "Full")
        {
            var meta = Path.Combine(Directory.CreateDirectory(Path.Combine(Folder, id)).FullName, StorageMeta);
            if (!File.Exists(meta))
            {
                File.WriteAllText(meta, new JObject { ["Name"] = name, ["AccessLevel"] = accessLevel }.ToString());
            }
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }

                _ = Answer(context);
            }
        }

        private async Task Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var (status, body, contentType) = await Handle(context.Request).ConfigureAwait(false);
                response.StatusCode = status;
                response.ContentType = contentType;
                response.ContentLength64 = body.Length;
                await response.OutputStream.WriteAsync(body, 0, body.Length).ConfigureAwait(false);
                response.Close();
            }
            catch (Exception)
            {
                // The client went away (an aborted upload or download): nothing is kept of it.
                response.Abort();
            }
        }

        private async Task<(int, byte[], string)> Handle(HttpListenerRequest request)
        {
            var authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || authorization.Substring(7).Trim().Length == 0)
            {
                return Error(401, "UserNotLoggedIn", "A bearer token is needed");
            }

            var path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimEnd('/');
            var prefix = new Uri(Url).AbsolutePath.TrimEnd('/');
            var route = path.Length > prefix.Length ? path.Substring(prefix.Length + 1).Split('/') : Array.Empty<string>();
            if (route.Any(part => part.Length == 0 || part == "." || part == ".." || part.IndexOf('\\') >= 0) || route.Length > 3)
            {
                return NotFound();
            }

            var method = request.HttpMethod;
            if (route.Length == 0)
            {
                return method == "GET" ? Json(ListStorages()) : NotFound();
            }

            var storage = Path.Combine(Folder, route[0]);
            if (!File.Exists(Path.Combine(storage, StorageMeta)))
            {
                return NotFound();
            }

            if (route.Length == 1)
            {
                return method == "GET" ? Json(ListProjects(storage, request.QueryString["Page"], request.QueryString["Size"])) : NotFound();
            }

            var project = Path.Combine(storage, route[1]);
            var known = File.Exists(Path.Combine(project, ProjectMeta));
            if (route.Length == 3)
            {
                if (route[2] != PreviewFile || !known) return NotFound();
                var preview = Path.Combine(project, PreviewFile);
                if (method == "POST")
                {
                    return await ReceiveFile(request, preview, null).ConfigureAwait(false) < 0 ? NoFile() : Json(new JObject());
                }

                return method == "GET" && File.Exists(preview) ? (200, File.ReadAllBytes(preview), "image/png") : NotFound();
            }

            switch (method)
            {
                case "POST":
                    var meta = new JObject { ["Id"] = route[1] };
                    Directory.CreateDirectory(project);
                    var size = await ReceiveFile(request, Path.Combine(project, ProjectFile), meta).ConfigureAwait(false);
                    if (size < 0) return NoFile();
                    meta["Size"] = size;
                    File.WriteAllText(Path.Combine(project, ProjectMeta), meta.ToString());
                    return Json(meta);
                case "GET" when known:
                    return (200, File.ReadAllBytes(Path.Combine(project, ProjectFile)), "application/octet-stream");
                case "DELETE" when known:
                    Directory.Delete(project, true);
                    return Json(new JObject());
                default:
                    return NotFound();
            }
        }

        private JArray ListStorages()
        {
            var storages = Directory.GetDirectories(Folder)
                .Where(dir => File.Exists(Path.Combine(dir, StorageMeta)))
                .Select(dir =>
                {
                    var meta = Read(Path.Combine(dir, StorageMeta));
                    meta["Id"] = Path.GetFileName(dir);
                    return meta;
                });
            return new JArray(storages.OrderBy(s => (string)s["Name"], StringComparer.Ordinal));
        }

        /// <summary>A page of the storage's projects, newest first; Page counts from 0, and with no Size all come in one page.</summary>
        private static JObject ListProjects(string storage, string pageText, string sizeText)
        {
            var page = int.TryParse(pageText, out var p) && p > 0 ? p : 0;
            var size = int.TryParse(sizeText, out var s) && s > 0 ? s : int.MaxValue;
            var files = Directory.GetDirectories(storage)
                .Select(dir => Path.Combine(dir, ProjectMeta))
                .Where(File.Exists)
                .Select(Read)
                .OrderByDescending(meta => (string)meta["ModifiedDate"], StringComparer.Ordinal)
                .ToList();
            return new JObject
            {
                ["Files"] = new JArray(files.Skip((int)Math.Min(int.MaxValue, (long)page * size)).Take(size)),
                ["Total"] = files.Count,
                ["Limit"] = size,
                ["Page"] = page,
                ["Pages"] = (int)((files.Count + (long)size - 1) / size),
            };
        }

        /// <summary>
        /// Reads the multipart form: its "file" part is written to the path (through a part file, so an
        /// aborted upload keeps nothing) and its other fields to the meta as the project's name,
        /// extension and date. Gives the file's size, or -1 when there was none.
        /// </summary>
        private static async Task<long> ReceiveFile(HttpListenerRequest request, string path, JObject meta)
        {
            var boundary = HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(request.ContentType).Boundary).Value;
            var reader = new MultipartReader(boundary, request.InputStream);
            long size = -1;
            MultipartSection section;
            while ((section = await reader.ReadNextSectionAsync().ConfigureAwait(false)) != null)
            {
                var name = HeaderUtilities.RemoveQuotes(section.GetContentDispositionHeader()?.Name ?? "").Value;
                if (name == "file")
                {
                    var part = path + ".part";
                    using (var target = File.Create(part))
                    {
                        await section.Body.CopyToAsync(target).ConfigureAwait(false);
                        size = target.Length;
                    }

                    File.Move(part, path, true);
                }
                else if (meta != null)
                {
                    var value = await section.AsFormDataSection().GetValueAsync().ConfigureAwait(false);
                    switch (name)
                    {
                        case "displayName": meta["Name"] = value; break;
                        case "extension": meta["Extension"] = value; break;
                        case "modifiedDate": meta["ModifiedDate"] = value; break;
                    }
                }
            }

            return size;
        }

        /// <summary>Dates stay the strings that the upload gave.</summary>
        private static JObject Read(string path) =>
            JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

        private static (int, byte[], string) Json(JToken body) =>
            (200, Encoding.UTF8.GetBytes(body.ToString(Formatting.None)), "application/json");

        private static (int, byte[], string) NotFound() => Error(404, "NotFound", "No such storage, project or preview");

        private static (int, byte[], string) NoFile() => Error(400, "BadRequest", "The upload holds no file");

        private static (int, byte[], string) Error(int status, string code, string message) =>
            (status, Encoding.UTF8.GetBytes(new JObject { ["StatusCode"] = status, ["ErrorCode"] = code, ["ErrorMessage"] = message }.ToString(Formatting.None)), "application/json");

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
