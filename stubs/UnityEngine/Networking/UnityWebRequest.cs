// Stand-in for UnityEngine.Networking.UnityWebRequest over System.Net.Http (file:// URLs read the
// file): sends the request, keeps the status and the downloaded bytes, and completes its
// AsyncOperation on the main loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public partial class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public partial class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private static readonly HttpClient Client = new HttpClient();
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone => result != Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public float downloadProgress => isDone ? 1f : 0f;

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET); }

        public void SetRequestHeader(string name, string value) { _headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            _ = Run(operation);
            return operation;
        }

        private async Task Run(UnityWebRequestAsyncOperation operation)
        {
            try
            {
                var uri = new Uri(url, UriKind.RelativeOrAbsolute);
                if (!uri.IsAbsoluteUri || uri.IsFile)
                {
                    downloadHandler.data = await File.ReadAllBytesAsync(uri.IsAbsoluteUri ? uri.LocalPath : url);
                    responseCode = 200;
                    result = Result.Success;
                }
                else
                {
                    using var message = new HttpRequestMessage(new HttpMethod(method), uri);
                    foreach (var header in _headers) message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    using var cancel = new System.Threading.CancellationTokenSource();
                    if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                    using var response = await Client.SendAsync(message, cancel.Token);
                    responseCode = (long)response.StatusCode;
                    downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                    result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    if (result == Result.ProtocolError) error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is OperationCanceledException || e is UriFormatException || e is UnauthorizedAccessException)
            {
                error = e.Message;
                result = Result.ConnectionError;
            }

            downloadHandler.isDone = true;
            operation.Complete();
        }

        public void Dispose() { downloadHandler?.Dispose(); }
    }
}
