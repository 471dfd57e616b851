// Stand-in for a remote web server's service description endpoint (GET: its services as JSON) on 127.0.0.1, services kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    /// <summary>
    /// Answers GET on the catalogue address with the JSON array of the service descriptions it holds
    /// (name, implementation, prefix, operations with their contracts); POST of such an array replaces
    /// them (the remote server deploying other services). Other paths get 404.
    /// </summary>
    public sealed class WebServiceCatalogServer
    {
        private static readonly object StartLock = new object();
        private static WebServiceCatalogServer _current;
        private readonly TcpListener _listener;
        private readonly string _path;

        private WebServiceCatalogServer(string catalogUrl)
        {
            Url = catalogUrl;
            var uri = new Uri(catalogUrl);
            _path = uri.AbsolutePath.TrimEnd('/');
            _listener = ListenerLoop.Start(uri, Handle, "WebServiceCatalogServer");
        }

        public static WebServiceCatalogServer Current => _current;

        public string Url { get; }

        /// <summary>The service descriptions the server holds.</summary>
        public JArray Services { get; set; } = new JArray();

        public static WebServiceCatalogServer Start(string catalogUrl)
        {
            lock (StartLock)
            {
                if (_current != null && _current.Url == catalogUrl) return _current;
                _current?._listener.Stop();
                return _current = new WebServiceCatalogServer(catalogUrl);
            }
        }

        /// <summary>Replaces the services with those of a JSON file (an array of service descriptions); no path: unchanged.</summary>
        public WebServiceCatalogServer Load(string jsonPath)
        {
            if (!string.IsNullOrEmpty(jsonPath)) Services = JArray.Parse(File.ReadAllText(jsonPath));
            return this;
        }

        private void Handle(ListenerLoop.Context context)
        {
            string body;
            if (context.Request.Url.AbsolutePath.TrimEnd('/') != _path)
            {
                context.Response.StatusCode = 404;
                body = "{}";
            }
            else if (context.Request.HttpMethod == "POST")
            {
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    Services = JArray.Parse(reader.ReadToEnd());
                body = "[]";
            }
            else
            {
                body = Services.ToString(Formatting.None);
            }

            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }
    }
}
