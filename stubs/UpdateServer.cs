// Stand-in for the update server, which can't be had here: a small HTTP server on 127.0.0.1 that
// answers GET /name with the file of that name in the folder it is given, and 404 otherwise. The
// update check is pointed at it by the Update section of the settings file (README).
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace Stubs
{
    public sealed class UpdateServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        private readonly string folder;

        /// <summary>The server's address, ending in a slash.</summary>
        public readonly string Address;

        public UpdateServer(string folder, int port)
        {
            this.folder = folder;
            Address = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Address);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    // Dispose closed the listener while it waited.
                    return;
                }
                string path = Path.Combine(folder, Path.GetFileName(context.Request.Url.AbsolutePath));
                if (File.Exists(path))
                {
                    byte[] body = File.ReadAllBytes(path);
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
