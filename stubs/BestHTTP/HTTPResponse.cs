// Stand-in for BestHTTP.HTTPResponse: the status and body bytes of a finished request.
using System.Text;

namespace BestHTTP
{
    public partial class HTTPResponse
    {
        internal HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            Data = data ?? new byte[0];
        }

        public int StatusCode { get; }
        public byte[] Data { get; }
        public string DataAsText => Encoding.UTF8.GetString(Data);
    }
}
