/*
 * Serves test content over HTTP: the constructor picks a free loopback port, starts an
 * HttpListener there and runs Serve in the background. Serve answers each request from Files by
 * exact path. Tests may fill Files while the server runs, and Dispose closes the listener.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GUI.Tests {
    /// <summary>
    /// Serves the feeds, pages and icons that a test puts into Files on 127.0.0.1; any other path is not found.
    /// </summary>
    class TestServer : IDisposable {
        private readonly HttpListener _listener = new HttpListener();

        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        /// <summary>
        /// The server's root, ending in "/".
        /// </summary>
        public string Url { get; }

        public TestServer() {
            // Port 0 lets the operating system choose a free port. The probe is stopped at once so
            // HttpListener can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        public void Add(string path, string text) {
            Files[path] = Encoding.UTF8.GetBytes(text);
        }

        private async Task Serve() {
            while (true) {
                HttpListenerContext context;
                try {
                    context = await _listener.GetContextAsync();
                } catch (Exception) {
                    return;
                }
                byte[] body;
                // AbsolutePath leaves out host and query, so /blog/?x=1 looks up /blog/.
                if (Files.TryGetValue(context.Request.Url.AbsolutePath, out body)) {
                    context.Response.OutputStream.Write(body, 0, body.Length);
                } else {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        public void Dispose() {
            _listener.Close();
        }
    }
}
