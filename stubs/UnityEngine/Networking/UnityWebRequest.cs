// Stand-in for UnityEngine.Networking.UnityWebRequest, the part that reads local files (file://
// URLs, as the program uses to load media it wrote to disk): the file's bytes go to the download
// handler; a missing file or another scheme ends the request with an error.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone => result != Result.InProgress;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation(this);
            try
            {
                var uri = new Uri(url);
                if (!uri.IsFile) throw new NotSupportedException($"Cannot connect to destination host ({uri.Scheme})");
                downloadHandler?.ReceiveData(File.ReadAllBytes(uri.LocalPath));
                result = Result.Success;
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException || e is NotSupportedException || e is UriFormatException)
            {
                error = e.Message;
                result = e is NotSupportedException ? Result.ConnectionError : Result.DataProcessingError;
            }
            operation.Complete();
            return operation;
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

        internal virtual void ReceiveData(byte[] bytes) { data = bytes; }

        public virtual void Dispose() { }
    }
}
