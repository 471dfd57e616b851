// Stand-in support for the local server replacements: the accept loop they share.
using System;
using System.Net;
using System.Threading;

namespace Stubs.Servers
{
    internal static class ListenerLoop
    {
        /// <summary>
        /// Listens on the scheme, host and port of <paramref name="uri"/> and hands each request to
        /// <paramref name="handle"/> on a background thread; a request whose handler throws is aborted.
        /// </summary>
        public static HttpListener Start(Uri uri, Action<HttpListenerContext> handle, string name)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(uri.Scheme + "://" + uri.Host + ":" + uri.Port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    try { handle(context); }
                    catch (Exception) { try { context.Response.Abort(); } catch (Exception) { } }
                }
            }) { IsBackground = true, Name = name }.Start();
            return listener;
        }
    }
}
