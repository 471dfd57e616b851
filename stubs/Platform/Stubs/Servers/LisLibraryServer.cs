// Stand-in for the catalogue (LIS) server's licence library API on 127.0.0.1: libraries and documents kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Stubs.Servers
{
    /// <summary>
    /// Answers GET api/libraryinfo/sdocuments/{libraryId} with the documents of the library (JSON) and
    /// GET api/libraryinfo/sdocuments/file/?fileName=X with the document's bytes. A request without a
    /// LISCertificateID header value gets 401 (only a catalogue certificate opens the library); an
    /// unknown library or file gets 404.
    /// </summary>
    public sealed class LisLibraryServer
    {
        private static readonly object StartLock = new object();
        private static LisLibraryServer _current;
        private readonly TcpListener _listener;
        private readonly string _root;

        private LisLibraryServer(string url)
        {
            Url = url;
            var uri = new Uri(url);
            _root = uri.AbsolutePath.TrimEnd('/') + "/api/libraryinfo/sdocuments";
            _listener = ListenerLoop.Start(uri, Handle, "LisLibraryServer");
        }

        public static LisLibraryServer Current => _current;

        public string Url { get; }

        /// <summary>The documents of each library (Author, FileName, Format, Issued, Title), by library ID.</summary>
        public Dictionary<string, List<Dictionary<string, object>>> Libraries { get; } = new Dictionary<string, List<Dictionary<string, object>>>();

        /// <summary>The content of each document, by file name.</summary>
        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();

        public static LisLibraryServer Start(string url)
        {
            lock (StartLock)
            {
                if (_current != null && _current.Url == url) return _current;
                _current?._listener.Stop();
                return _current = new LisLibraryServer(url);
            }
        }


        private void Handle(ListenerLoop.Context context)
        {
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            byte[] body = null;
            int status = 404;
            if (string.IsNullOrEmpty(context.Request.Headers["LISCertificateID"]))
                status = 401;
            else if (path == _root + "/file")
            {
                string name = context.Request.QueryString["fileName"] ?? string.Empty;
                lock (Files)
                    if (Files.TryGetValue(name, out body)) status = 200;
            }
            else if (path.StartsWith(_root + "/", StringComparison.Ordinal))
            {
                lock (Libraries)
                    if (Libraries.TryGetValue(path.Substring(_root.Length + 1), out var documents))
                    {
                        body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(documents.ToList()));
                        status = 200;
                    }
            }
            body = body ?? new byte[0];
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.OutputStream.Close();
        }
    }
}
