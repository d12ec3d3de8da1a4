// Stand-in for the licence and sign-in service (not rebuilt): refuses every request.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ELNERA.Host
{
    /// <summary>
    /// Stand-in for the licence and sign-in service (users, licences), which is not rebuilt: a
    /// listener on this machine that answers every request with 503 and an error body in the
    /// service's form, so every login, registration, recovery and licence request is refused.
    /// It holds the whole address; the project storage service's replacement
    /// (stubs/ProjectStorage) takes the storage path on the same port, as a request goes to the
    /// listener whose prefix matches it longest.
    /// </summary>
    public sealed class RefusingLicenseService : IDisposable
    {
        private const string Body = "{\"StatusCode\":503,\"ErrorCode\":\"ServiceUnavailable\",\"ErrorMessage\":\"The licence service is not available here.\"}";

        private readonly HttpListener _listener = new HttpListener();

        public RefusingLicenseService()
        {
            // A free port, as the system hands it out.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            _ = AcceptLoop();
        }

        public int Port { get; }

        /// <summary>The address that RestInstaller's API URL is set to.</summary>
        public string ApiUrl => $"http://127.0.0.1:{Port}/api/license-services";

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

                _ = Refuse(context);
            }
        }

        private static async Task Refuse(HttpListenerContext context)
        {
            try
            {
                // The whole request is read before the answer.
                await context.Request.InputStream.CopyToAsync(System.IO.Stream.Null).ConfigureAwait(false);
                var body = Encoding.UTF8.GetBytes(Body);
                context.Response.StatusCode = 503;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = body.Length;
                await context.Response.OutputStream.WriteAsync(body, 0, body.Length).ConfigureAwait(false);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away; there is nobody left to refuse.
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
