// Stand-in for BestHTTP.HTTPResponse: the status, headers and body bytes of a finished request.
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
    public partial class HTTPResponse
    {
        internal HTTPResponse(int statusCode, string message, byte[] data, Dictionary<string, List<string>> headers)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data ?? new byte[0];
            Headers = headers;
        }

        public int StatusCode { get; }
        public string Message { get; }
        public byte[] Data { get; }
        public Dictionary<string, List<string>> Headers { get; }
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        public string DataAsText => Encoding.UTF8.GetString(Data);

        public string GetFirstHeaderValue(string name)
        {
            foreach (var pair in Headers)
            {
                if (string.Equals(pair.Key, name, System.StringComparison.OrdinalIgnoreCase) && pair.Value.Count > 0)
                {
                    return pair.Value[0];
                }
            }

            return null;
        }
    }
}
