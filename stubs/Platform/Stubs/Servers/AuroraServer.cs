// Stand-in for the cloud AI service's ticket classification (POST .../ai/classification) on 127.0.0.1: scores the text against the requested labels by keywords.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
        private readonly TcpListener _listener;

        private AuroraServer(string url)
        {
            Url = url;
            _listener = ListenerLoop.Start(new Uri(url), Handle, "AuroraServer");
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
                _current?._listener.Stop();
                return _current = new AuroraServer(url);
            }
        }


        private void Handle(ListenerLoop.Context context)
        {
            string requestBody;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) requestBody = reader.ReadToEnd();
            var (status, json) = Handle(context.Request.HttpMethod, context.Request.Url.PathAndQuery, requestBody);
            byte[] data = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(data, 0, data.Length);
        }

        private (int Status, string Json) Handle(string method, string path, string requestBody)
        {
            if (method != "POST" || !path.Split('?')[0].EndsWith("/ai/classification", StringComparison.OrdinalIgnoreCase))
            {
                return (404, "{}");
            }
            JObject body = JObject.Parse(requestBody);
            string text = (string)body["schema"]?["text"] ?? "";
            lock (Requests) Requests.Add(text);
            var labels = body["domain"]?.Values<string>().ToArray() ?? new string[0];
            var raw = labels.ToDictionary(l => l, l => 1.0 + (Keywords.TryGetValue(l, out string[] words)
                ? words.Count(w => Regex.IsMatch(text, @"\b" + Regex.Escape(w) + @"\b", RegexOptions.IgnoreCase)) : 0));
            double sum = raw.Values.Sum();
            var scores = raw.Select(p => new { Category = p.Key, Score = Math.Round(p.Value / sum, 4) });
            return (200, JsonConvert.SerializeObject(new { Categorisation = new { Type = scores } }));
        }
    }
}
