// Stand-in for the mobile device management server's tag API (GET .../tags with a bearer token) on 127.0.0.1, tags kept in memory.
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
    /// Answers GET on the tags address with {"TagDefinitions":[...]} of the tags it holds; a request
    /// without a bearer token gets 401, any other path 404.
    /// </summary>
    public sealed class SilverbackServer
    {
        private static readonly object StartLock = new object();
        private static SilverbackServer _current;
        private readonly TcpListener _listener;
        private readonly string _path;

        private SilverbackServer(string tagsUrl)
        {
            Url = tagsUrl;
            var uri = new Uri(tagsUrl);
            _path = uri.AbsolutePath.TrimEnd('/');
            _listener = ListenerLoop.Start(uri, Handle, "SilverbackServer");
        }

        public static SilverbackServer Current => _current;

        public string Url { get; }

        /// <summary>The tags the server holds (Id, Name, Description).</summary>
        public List<Dictionary<string, string>> Tags { get; } = new List<Dictionary<string, string>>();

        public static SilverbackServer Start(string tagsUrl)
        {
            lock (StartLock)
            {
                if (_current != null && _current.Url == tagsUrl) return _current;
                _current?._listener.Stop();
                return _current = new SilverbackServer(tagsUrl);
            }
        }

        /// <summary>Replaces the tags with those of a JSON file ([{ "Id", "Name", "Description" }]); no path: unchanged.</summary>
        public SilverbackServer Load(string jsonPath)
        {
            if (string.IsNullOrEmpty(jsonPath)) return this;
            lock (Tags)
            {
                Tags.Clear();
                Tags.AddRange(JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(System.IO.File.ReadAllText(jsonPath)));
            }
            return this;
        }


        private void Handle(ListenerLoop.Context context)
        {
            string auth = context.Request.Headers["Authorization"];
            string body;
            if (context.Request.HttpMethod != "GET" || context.Request.Url.AbsolutePath.TrimEnd('/') != _path)
            {
                context.Response.StatusCode = 404;
                body = "{}";
            }
            else if (auth == null || !auth.StartsWith("Bearer ", StringComparison.Ordinal) || auth.Length <= 7)
            {
                context.Response.StatusCode = 401;
                body = "{}";
            }
            else
            {
                lock (Tags) body = JsonConvert.SerializeObject(new { TagDefinitions = Tags.ToList() });
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }
    }
}
