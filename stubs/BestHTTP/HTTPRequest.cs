// Stand-in for BestHTTP.HTTPRequest over System.Net.Http: sends the request (headers, raw body,
// form fields or upload stream), reports progress, honours timeouts and Abort, and keeps the
// response; Response is null when no answer came (no connection, time-out, abort). Awaiting the
// request waits for it to finish.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.Forms;

namespace BestHTTP
{
    public partial class HTTPRequest
    {
        /// <summary>
        /// UseCookies is off, so this stub neither sends nor stores cookies, whereas BestHTTP keeps
        /// a cookie jar by default.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = true, UseCookies = false })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        private readonly Dictionary<string, List<string>> _headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<(string name, string value)> _fields = new List<(string, string)>();
        private readonly List<(string name, byte[] data, string fileName, string mimeType)> _binaryFields = new List<(string, byte[], string, string)>();
        private CancellationTokenSource _abort;
        private Task _task = Task.CompletedTask;

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType)
        {
            Uri = uri;
            MethodType = methodType;
        }

        public Uri Uri { get; set; }
        public HTTPMethods MethodType { get; set; }
        public byte[] RawData { get; set; }
        public Stream UploadStream { get; set; }
        public HTTPFormUsage FormUsage { get; set; }
        public bool DisableCache { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        internal HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }

        public OnUploadProgressDelegate OnUploadProgress;
        public OnDownloadProgressDelegate OnDownloadProgress;

        public void AddHeader(string name, string value)
        {
            if (!_headers.TryGetValue(name, out var values))
            {
                _headers[name] = values = new List<string>();
            }

            values.Add(value);
        }

        public void SetHeader(string name, string value)
        {
            _headers[name] = new List<string> { value };
        }

        public void AddField(string fieldName, string value)
        {
            _fields.Add((fieldName, value));
        }

        public void AddBinaryData(string fieldName, byte[] content, string fileName = null, string mimeType = null)
        {
            _binaryFields.Add((fieldName, content, fileName ?? fieldName, mimeType ?? "application/octet-stream"));
        }

        /// <summary>Starts the request; the program's callers await the request itself.</summary>
        public HTTPRequest Send()
        {
            if (State == HTTPRequestStates.Processing)
            {
                return this;
            }

            Response = null;
            State = HTTPRequestStates.Processing;
            _abort = new CancellationTokenSource();
            _task = Run(_abort);
            return this;
        }

        public void Abort()
        {
            if (State != HTTPRequestStates.Processing)
            {
                return;
            }

            State = HTTPRequestStates.Aborted;
            _abort?.Cancel();
        }

        public TaskAwaiter GetAwaiter() => _task.GetAwaiter();

        private async Task Run(CancellationTokenSource abort)
        {
            using var timeout = new CancellationTokenSource(Timeout);
            using var linked = CancellationTokenSource.CreateLinkedTokenSource(abort.Token, timeout.Token);
            try
            {
                using var message = BuildMessage();
                using var connect = CancellationTokenSource.CreateLinkedTokenSource(linked.Token);
                connect.CancelAfter(ConnectTimeout);
                using var response = await Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, connect.Token);
                ReportUpload(message.Content);

                var data = await ReadBody(response.Content, linked.Token);
                Response = new HTTPResponse((int)response.StatusCode, response.ReasonPhrase, data);
                State = HTTPRequestStates.Finished;
            }
            catch (OperationCanceledException)
            {
                if (State != HTTPRequestStates.Aborted)
                {
                    State = timeout.IsCancellationRequested ? HTTPRequestStates.TimedOut : HTTPRequestStates.ConnectionTimedOut;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException)
            {
                State = HTTPRequestStates.Error;
            }
        }

        private HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri)
            {
                Content = BuildContent()
            };

            if (DisableCache)
            {
                // DisableCache here only sends a no-cache Cache-Control header; in BestHTTP the
                // flag keeps the request away from its own local response cache.
                message.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };
            }

            foreach (var header in _headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            return message;
        }

        private HttpContent BuildContent()
        {
            if (UploadStream != null)
            {
                return new StreamContent(UploadStream);
            }

            if (RawData != null)
            {
                return new ByteArrayContent(RawData);
            }

            if (_fields.Count == 0 && _binaryFields.Count == 0)
            {
                return null;
            }

            if (FormUsage == HTTPFormUsage.UrlEncoded || (FormUsage == HTTPFormUsage.Automatic && _binaryFields.Count == 0))
            {
                return new FormUrlEncodedContent(_fields.Select(f => new KeyValuePair<string, string>(f.name, f.value)));
            }

            // The multipart content sets its own Content-Type with the boundary.
            _headers.Remove("Content-Type");
            var form = new MultipartFormDataContent();
            foreach (var field in _fields)
            {
                form.Add(new StringContent(field.value), field.name);
            }

            foreach (var binary in _binaryFields)
            {
                var content = new ByteArrayContent(binary.data);
                content.Headers.ContentType = new MediaTypeHeaderValue(binary.mimeType);
                form.Add(content, binary.name, binary.fileName);
            }

            return form;
        }

        private void ReportUpload(HttpContent content)
        {
            var length = content?.Headers.ContentLength;
            if (length.HasValue)
            {
                // Upload progress comes once, with the whole length, and only after the answer's
                // headers arrive. It never comes when the length is unknown, as with an upload
                // stream. BestHTTP reports it piece by piece as the body is sent.
                OnUploadProgress?.Invoke(this, length.Value, length.Value);
            }
        }

        private async Task<byte[]> ReadBody(HttpContent content, CancellationToken token)
        {
            var total = content.Headers.ContentLength ?? -1;
            using var source = await content.ReadAsStreamAsync(token);
            using var target = new MemoryStream();
            var buffer = new byte[81920];
            int read;
            while ((read = await source.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
            {
                target.Write(buffer, 0, read);
                OnDownloadProgress?.Invoke(this, target.Length, total);
            }

            return target.ToArray();
        }
    }
}
