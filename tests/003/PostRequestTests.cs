/*
 * Checks that PostRequest sends its arguments as a form-encoded POST body and returns the answer
 * as a readable stream. A local HttpListener echoes back the method, the content type and the raw
 * body. The expected body shows that "b" set before "a" is still sent after it, that a space
 * becomes "+" and that "&" becomes "%26".
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Valnonex.Tests.Part003
{
    public class PostRequestTests : Part003Fixture
    {
        /// <summary>
        /// Binding to port 0 makes the OS pick a free loopback port, which is read and then
        /// released; the port stays free only until something else takes it.
        /// </summary>
        private static string FreePrefix()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        [Fact]
        public void GetResponse_posts_the_arguments_form_encoded_and_returns_the_answer()
        {
            string prefix = FreePrefix();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // The task serves exactly one request, and GetContext blocks until the POST below
                // arrives.
                var served = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    byte[] answer = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.ContentType + " " + body);
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                });

                var request = new PostRequest(prefix + "form", Encoding.UTF8);
                request["b"] = "x y&z";
                request["a"] = "1";
                string text = new StreamReader(request.GetResponse()).ReadToEnd();
                // Waiting after the answer is read makes any exception from the serving task
                // surface in the test.
                served.Wait();

                Assert.Equal("POST application/x-www-form-urlencoded a=1&b=x+y%26z", text);
            }
        }
    }
}
