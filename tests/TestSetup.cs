/*
 * Turns off parallel test runs, because the tests share the program's singletons, and provides
 * LocalServer, a small HTTP server on the loopback address for the download tests. The server
 * answers each path from a table of fixed contents and records every path it is asked for. Serving
 * runs on a background thread until Dispose closes the listener.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The program's request handler and link layer are process-wide singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galrera.Tests
{
    /// <summary>
    /// A web server on 127.0.0.1 that serves fixed files and records every path asked for.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();

        public readonly BlockingCollection<string> Requests = new BlockingCollection<string>();
        public readonly string BaseAddress;

        public LocalServer()
        {
            // Binding to port 0 lets the system pick a free port, and stopping the probe frees it
            // for the HttpListener.
            TcpListener l_probe = new TcpListener(IPAddress.Loopback, 0);
            l_probe.Start();
            int l_port = ((IPEndPoint)l_probe.LocalEndpoint).Port;
            l_probe.Stop();
            BaseAddress = "http://127.0.0.1:" + l_port + "/";
            m_listener.Prefixes.Add(BaseAddress);
            m_listener.Start();
            // A background thread does not keep the test process alive if Dispose is never called.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Add(string a_path, byte[] a_content)
        {
            lock (m_files)
            {
                m_files[a_path] = a_content;
            }
        }

        /// <summary>
        /// The next path asked for, or null when none comes within the time.
        /// </summary>
        public string NextRequest(int a_milliseconds)
        {
            string l_path;
            return Requests.TryTake(out l_path, a_milliseconds) ? l_path : null;
        }

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext l_context;
                try
                {
                    // GetContext throws once Dispose closes the listener, which ends the serving
                    // thread.
                    l_context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // Only the path is the key in the table, so a query string does not change which
                // content is found.
                string l_path = l_context.Request.Url.AbsolutePath;
                byte[] l_content;
                lock (m_files)
                {
                    m_files.TryGetValue(l_path, out l_content);
                }
                // Recorded even when the path is unknown, so a test can see requests that got a
                // 404.
                Requests.Add(l_path);
                l_context.Response.StatusCode = l_content == null ? 404 : 200;
                if (l_content != null)
                {
                    l_context.Response.OutputStream.Write(l_content, 0, l_content.Length);
                }
                // Closing the response sends it and finishes the request.
                l_context.Response.Close();
            }
        }

        public void Dispose()
        {
            m_listener.Close();
        }
    }
}
