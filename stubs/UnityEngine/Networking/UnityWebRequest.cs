// Stand-in for UnityEngine.Networking.UnityWebRequest: file:// URLs read the file at once (its
// bytes go to the download handler; a missing or unreadable file ends the request with an error),
// http(s) URLs go over System.Net.Http and complete the AsyncOperation on the main loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";

        private static readonly HttpClient Client = new HttpClient();
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone => result != Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer()); }

        /// <summary>
        /// Any name and value are kept, a repeated name overwriting the earlier value; Unity
        /// rejects an empty name and some reserved headers, which this stub never checks.
        /// </summary>
        public void SetRequestHeader(string name, string value) { _headers[name] = value; }

        /// <summary>
        /// Sending the same request again is not refused in this stub, unlike Unity, which throws
        /// InvalidOperationException.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation(this);
            Uri uri;
            try
            {
                uri = new Uri(url);
            }
            catch (UriFormatException e)
            {
                Finish(operation, Result.ConnectionError, e.Message);
                return operation;
            }

            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                _ = SendHttp(uri, operation);
                return operation;
            }

            // A file request is finished before SendWebRequest returns, so isDone is already true;
            // in Unity it completes on a later frame.
            try
            {
                if (!uri.IsFile) throw new NotSupportedException($"Cannot connect to destination host ({uri.Scheme})");
                downloadHandler?.ReceiveData(File.ReadAllBytes(uri.LocalPath));
                Finish(operation, Result.Success, null);
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException || e is NotSupportedException)
            {
                Finish(operation, e is NotSupportedException ? Result.ConnectionError : Result.DataProcessingError, e.Message);
            }

            return operation;
        }

        private async Task SendHttp(Uri uri, UnityWebRequestAsyncOperation operation)
        {
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(method), uri);
                foreach (var header in _headers) message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using var cancel = new CancellationTokenSource();
                if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                using var response = await Client.SendAsync(message, cancel.Token);
                responseCode = (long)response.StatusCode;
                downloadHandler?.ReceiveData(await response.Content.ReadAsByteArrayAsync());
                if (response.IsSuccessStatusCode) Finish(operation, Result.Success, null);
                else Finish(operation, Result.ProtocolError, $"HTTP/1.1 {responseCode} {response.ReasonPhrase}");
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is OperationCanceledException || e is InvalidDataException)
            {
                Finish(operation, e is InvalidDataException ? Result.DataProcessingError : Result.ConnectionError, e.Message);
            }
        }

        private void Finish(UnityWebRequestAsyncOperation operation, Result outcome, string message)
        {
            result = outcome;
            error = message;
            operation.Complete();
        }

        public void Dispose() { downloadHandler?.Dispose(); }
    }

    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
    }

    public abstract partial class DownloadHandler : IDisposable
    {
        public byte[] data { get; private set; }
        public bool isDone => data != null;
        public string text => data == null ? null : Encoding.UTF8.GetString(data);

        internal virtual void ReceiveData(byte[] bytes) { data = bytes; }

        public virtual void Dispose() { }
    }

    /// <summary>Keeps the downloaded bytes as they came.</summary>
    public partial class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
