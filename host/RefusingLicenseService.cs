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
    /// </summary>
    public sealed class RefusingLicenseService : IDisposable
    {
        private const string Body = "{\"StatusCode\":503,\"ErrorCode\":\"ServiceUnavailable\",\"ErrorMessage\":\"The licence service is not available here.\"}";

        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public RefusingLicenseService()
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _ = AcceptLoop();
        }

        public int Port { get; }

        /// <summary>The address that RestInstaller's API URL is set to.</summary>
        public string ApiUrl => $"http://127.0.0.1:{Port}/api/license-services";

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }

                _ = Refuse(client);
            }
        }

        private static async Task Refuse(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    await ReadRequest(stream).ConfigureAwait(false);
                    var body = Encoding.UTF8.GetBytes(Body);
                    var head = Encoding.ASCII.GetBytes("HTTP/1.1 503 Service Unavailable\r\nContent-Type: application/json\r\n" +
                                                       $"Content-Length: {body.Length}\r\nConnection: close\r\n\r\n");
                    await stream.WriteAsync(head, 0, head.Length).ConfigureAwait(false);
                    await stream.WriteAsync(body, 0, body.Length).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // The client went away; there is nobody left to refuse.
                }
            }
        }

        /// <summary>Reads the head and the Content-Length body, so the client has sent everything before the answer.</summary>
        private static async Task ReadRequest(NetworkStream stream)
        {
            var received = new StringBuilder();
            var buffer = new byte[4096];
            int headEnd;
            while ((headEnd = received.ToString().IndexOf("\r\n\r\n", StringComparison.Ordinal)) < 0)
            {
                var read = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
                if (read == 0) return;
                received.Append(Encoding.ASCII.GetString(buffer, 0, read));
            }

            var head = received.ToString(0, headEnd);
            var remaining = 0;
            foreach (var line in head.Split("\r\n"))
            {
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                {
                    remaining = int.Parse(line.Substring("Content-Length:".Length).Trim());
                }
            }

            remaining -= received.Length - headEnd - 4;
            while (remaining > 0)
            {
                var read = await stream.ReadAsync(buffer, 0, Math.Min(buffer.Length, remaining)).ConfigureAwait(false);
                if (read == 0) return;
                remaining -= read;
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
