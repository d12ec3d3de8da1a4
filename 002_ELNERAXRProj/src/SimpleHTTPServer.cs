/*
 * Runs an HttpListener whose accept loop works on a background task and hands each request to a
 * task of its own. That task maps the URL path to a file under the root folder and writes its
 * bytes with a content type chosen by extension. Start sets the root, port and listener; Stop
 * closes the listener, and that ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Serves the files of a folder over HTTP on this machine (127.0.0.1), on a free port chosen
    /// at Start. A request for a folder gets its index.html; a missing file gets 404.
    /// </summary>
    public class SimpleHTTPServer
    {
        /// <summary>
        /// The keys ignore case, so ".PNG" matches ".png"; an extension that is not listed is sent
        /// as application/octet-stream.
        /// </summary>
        private static readonly Dictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".html", "text/html" }, { ".htm", "text/html" }, { ".js", "application/javascript" },
            { ".css", "text/css" }, { ".json", "application/json" }, { ".png", "image/png" },
            { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".gif", "image/gif" },
            { ".svg", "image/svg+xml" }, { ".wasm", "application/wasm" }, { ".glb", "model/gltf-binary" },
            { ".mp4", "video/mp4" }, { ".mp3", "audio/mpeg" }, { ".wav", "audio/wav" }, { ".pdf", "application/pdf" },
            { ".zip", "application/zip" }
        };

        private HttpListener _listener;
        private string _root;

        public bool IsRunning => _listener != null && _listener.IsListening;
        public int Port { get; private set; }

        public void Start(string directory)
        {
            // Calling Start again while running keeps the current port and folder.
            if (IsRunning) return;

            _root = Path.GetFullPath(directory);
            Port = GetFreePort();
            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Prefixes.Add($"http://localhost:{Port}/");
            _listener.Start();
            // The loop is given this listener instance rather than the field, so Stop setting the
            // field to null does not touch it; the loop runs until that instance stops listening.
            var listener = _listener;
            Task.Run(() => Listen(listener));
        }

        public void Stop()
        {
            if (_listener == null) return;
            // Closing makes the pending GetContextAsync throw, and the loop catches that and ends.
            _listener.Close();
            _listener = null;
        }

        private static int GetFreePort()
        {
            // Binding to port 0 lets the operating system pick an unused port; the probe is then
            // stopped so the HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    return;
                }

                // Each request is served on its own task, so a large file does not hold up
                // accepting the next request.
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                // Example: with root C:\site, the URL /a%20b/x.js becomes C:\site\a b\x.js;
                // GetFullPath resolves ".." segments before the prefix check below.
                var path = Path.GetFullPath(Path.Combine(_root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
                if (Directory.Exists(path))
                    path = Path.Combine(path, "index.html");

                // Only files under the served folder are given.
                if (!path.StartsWith(_root, StringComparison.Ordinal) || !File.Exists(path))
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                    return;
                }

                var content = File.ReadAllBytes(path);
                response.ContentType = MimeTypes.TryGetValue(Path.GetExtension(path), out var type) ? type : "application/octet-stream";
                response.ContentLength64 = content.Length;
                response.OutputStream.Write(content, 0, content.Length);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
            }
            finally
            {
                // Closing in finally sends the response, including a 404 or 500 status that was
                // set without a body.
                response.Close();
            }
        }
    }
}
