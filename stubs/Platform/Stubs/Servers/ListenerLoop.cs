// Stand-in support for the local server replacements: the plain socket loop they share.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.Servers
{
    /// <summary>
    /// Answers HTTP/1.1 on a plain socket, one request a connection (Mono's HttpListener at times read a request
    /// without handing it on, and once an encoding provider is registered its request parsing throws on a thread
    /// of its own, which ends the process).
    /// </summary>
    internal static class ListenerLoop
    {
        /// <summary>
        /// Listens on the host and port of <paramref name="uri"/> and hands each request to <paramref name="handle"/>
        /// on a background thread, one after the other; a request whose handler throws gets 500.
        /// </summary>
        public static TcpListener Start(Uri uri, Action<Context> handle, string name)
        {
            var listener = new TcpListener(IPAddress.Parse(uri.Host), uri.Port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    using (client)
                    using (NetworkStream stream = client.GetStream())
                    {
                        try { Serve(stream, uri, handle); }
                        catch (Exception) { }
                    }
                }
            }) { IsBackground = true, Name = name }.Start();
            return listener;
        }

        private static void Serve(NetworkStream stream, Uri uri, Action<Context> handle)
        {
            // request line and headers up to the blank line, then Content-Length bytes of body
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n")) { int c = stream.ReadByte(); if (c < 0) return; head.Append((char)c); }
            string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            string[] requestLine = lines[0].Split(' ');
            var request = new Request { HttpMethod = requestLine[0], Url = new Uri(uri, requestLine.Length > 1 ? requestLine[1] : "/") };
            foreach (string line in lines.Skip(1).Where(l => l.IndexOf(':') > 0))
                request.Headers[line.Substring(0, line.IndexOf(':')).Trim()] = line.Substring(line.IndexOf(':') + 1).Trim();
            request.QueryString = System.Web.HttpUtility.ParseQueryString(request.Url.Query);
            if (string.Equals(request.Headers["Expect"], "100-continue", StringComparison.OrdinalIgnoreCase))
                Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
            var body = new byte[int.TryParse(request.Headers["Content-Length"], out int length) ? length : 0];
            for (int read = 0; read < body.Length;) { int n = stream.Read(body, read, body.Length - read); if (n <= 0) break; read += n; }
            request.InputStream = new MemoryStream(body);

            var context = new Context { Request = request, Response = new Response() };
            try { handle(context); }
            catch (Exception) { context.Response = new Response { StatusCode = 500 }; }
            byte[] data = context.Response.OutputStream.ToArray();
            string header = "HTTP/1.1 " + context.Response.StatusCode + " " + (HttpStatusCode)context.Response.StatusCode + "\r\n"
                + (context.Response.ContentType == null ? "" : "Content-Type: " + context.Response.ContentType + "\r\n")
                + "Content-Length: " + data.Length + "\r\nConnection: close\r\n\r\n";
            Write(stream, Encoding.ASCII.GetBytes(header));
            Write(stream, data);
        }

        private static void Write(Stream stream, byte[] data) => stream.Write(data, 0, data.Length);

        /// <summary>One request and its answer, with the members of HttpListener's that the servers use.</summary>
        public sealed class Context
        {
            public Request Request { get; set; }
            public Response Response { get; set; }
        }

        public sealed class Request
        {
            public string HttpMethod { get; set; }
            public Uri Url { get; set; }
            public NameValueCollection Headers { get; } = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            public NameValueCollection QueryString { get; set; }
            public Stream InputStream { get; set; }
        }

        /// <summary>The answer: status, content type and the body written to <see cref="OutputStream"/> (its length is counted).</summary>
        public sealed class Response
        {
            public int StatusCode { get; set; } = 200;
            public string ContentType { get; set; }
            public long ContentLength64 { get; set; }
            public MemoryStream OutputStream { get; } = new MemoryStream();

            public void Close() { }
        }
    }
}
