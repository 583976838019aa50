/*
 * Serves in-memory files over HTTP on a loopback port for the tests. The constructor picks a free
 * port, starts the listener and starts a background thread that accepts each request and hands it
 * to the thread pool. Each request is logged in Requests, then answered from Files: unknown paths
 * get 404, and a Range header gets a partial answer from its start. The body goes out in
 * 16384-byte chunks, with an optional pause after each one, and Dispose ends the accept loop by
 * closing the listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GarbeMex.Tests
{
    /// <summary>An HTTP server on 127.0.0.1 for the tests: path → content, HTTP Range answered, 404 for the rest.</summary>
    internal sealed class TestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        /// <summary>
        /// Each entry holds method, path and Range header, as in "GET setup.exe bytes=100-"; adds
        /// are locked because answers run on pool threads.
        /// </summary>
        public readonly List<string> Requests = new List<string>();

        /// <summary>Milliseconds waited after each 16 KB sent, so that a download can be caught while it runs.</summary>
        public int ChunkDelay;

        public TestServer()
        {
            Url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        /// <summary>A port on 127.0.0.1 that nothing listens on now.</summary>
        public static int FreePort()
        {
            // Binding to port 0 lets the system choose a port, which is read back and then
            // released again.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Add(string path, string text)
        {
            Files[path] = Encoding.UTF8.GetBytes(text);
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext blocks until a request comes; once Dispose closes the listener it
                    // throws, and the thread returns.
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimStart('/');
            lock (Requests)
            {
                Requests.Add(context.Request.HttpMethod + " " + path + " " + context.Request.Headers["Range"]);
            }
            byte[] content;
            try
            {
                if (!Files.TryGetValue(path, out content))
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    return;
                }
                long start = 0;
                string range = context.Request.Headers["Range"];
                if (range != null && range.StartsWith("bytes="))
                {
                    // Only the first number of the range is used: "bytes=100-" on a 200-byte file
                    // gives status 206, Content-Range "bytes 100-199/200" and a length of 100.
                    start = long.Parse(range.Substring(6).Split('-')[0]);
                    context.Response.StatusCode = 206;
                    context.Response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", start, content.Length - 1, content.Length));
                }
                context.Response.ContentType = path.EndsWith(".mp4") ? "video/mp4" : path.EndsWith(".mp3") ? "audio/mpeg" : path.EndsWith(".xml") ? "text/xml" : "text/html";
                // The length is set for HEAD requests too, so a client learns the size without
                // receiving a body.
                context.Response.ContentLength64 = content.Length - start;
                if (context.Request.HttpMethod != "HEAD")
                {
                    for (long i = start; i < content.Length; i += 16384)
                    {
                        // From start 0, a 40000-byte file goes out as chunks of 16384, 16384 and
                        // 7232 bytes.
                        context.Response.OutputStream.Write(content, (int)i, (int)Math.Min(16384, content.Length - i));
                        if (ChunkDelay > 0)
                        {
                            Thread.Sleep(ChunkDelay);
                        }
                    }
                }
                context.Response.Close();
            }
            catch (Exception)
            {
                // A failure while answering, such as the client going away mid-body, aborts the
                // response instead of closing it.
                context.Response.Abort();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
