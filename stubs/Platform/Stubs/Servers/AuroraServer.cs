// Stand-in for the cloud AI service's ticket classification (POST .../ai/classification) on 127.0.0.1: scores the text against the requested labels by keywords.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    /// <summary>
    /// Takes {"domain":[labels],"schema":{"text":...}} and answers {"Categorisation":{"Type":[{"Category":label,"Score":s}]}}:
    /// each label scores one plus the number of its keywords in the text, the scores normalised to sum 1. The
    /// requests it answered are kept (<see cref="Requests"/>). Any other path gets 404.
    /// </summary>
    public sealed class AuroraServer
    {
        private static readonly Dictionary<string, string[]> Keywords = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Incident", new[] { "error", "fail", "failed", "broken", "crash", "crashes", "down", "not working", "cannot", "can't", "outage", "slow" } },
            { "Service Request", new[] { "request", "need", "order", "install", "access", "new", "provide", "permission", "account" } },
            { "Ticket", new[] { "question", "how", "information", "info", "help", "feedback" } },
        };

        private static readonly object StartLock = new object();
        private static AuroraServer _current;
        private readonly HttpListener _listener;

        private AuroraServer(string url)
        {
            Url = url;
            var uri = new Uri(url);
            _listener = ListenerLoop.Start(uri, Handle, "AuroraServer");
        }

        public static AuroraServer Current => _current;

        public string Url { get; }

        /// <summary>The texts classified so far.</summary>
        public List<string> Requests { get; } = new List<string>();

        public static AuroraServer Start(string url)
        {
            lock (StartLock)
            {
                if (_current != null && _current.Url == url) return _current;
                _current?._listener.Close();
                return _current = new AuroraServer(url);
            }
        }


        private void Handle(HttpListenerContext context)
        {
            if (context.Request.HttpMethod != "POST" || !context.Request.Url.AbsolutePath.EndsWith("/ai/classification", StringComparison.OrdinalIgnoreCase))
            {
                Reply(context, 404, "{}");
                return;
            }
            JObject body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = JObject.Parse(reader.ReadToEnd());
            string text = (string)body["schema"]?["text"] ?? "";
            lock (Requests) Requests.Add(text);
            var labels = body["domain"]?.Values<string>().ToArray() ?? new string[0];
            var raw = labels.ToDictionary(l => l, l => 1.0 + (Keywords.TryGetValue(l, out string[] words)
                ? words.Count(w => Regex.IsMatch(text, @"\b" + Regex.Escape(w) + @"\b", RegexOptions.IgnoreCase)) : 0));
            double sum = raw.Values.Sum();
            var scores = raw.Select(p => new { Category = p.Key, Score = Math.Round(p.Value / sum, 4) });
            Reply(context, 200, JsonConvert.SerializeObject(new { Categorisation = new { Type = scores } }));
        }

        private static void Reply(HttpListenerContext context, int status, string json)
        {
            byte[] data = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.KeepAlive = false;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
