// Stand-in for BestHTTP.HTTPResponse: the status, its reason phrase and the body bytes of a finished
// request.
using System.Text;

namespace BestHTTP
{
    public partial class HTTPResponse
    {
        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data ?? new byte[0];
        }

        public int StatusCode { get; }
        public string Message { get; }
        public byte[] Data { get; }
        public string DataAsText => Encoding.UTF8.GetString(Data);
    }
}
