// Stand-in for the application platform: the current request's headers (set by the caller of a job on this logical thread); paths map under ApplicationBasePath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Valnonex.WebApi.Contracts
{
    public class RequestPropertiesProvider : IRequestPropertiesProvider
    {
        private static readonly AsyncLocal<Dictionary<string, string>> Headers = new AsyncLocal<Dictionary<string, string>>();

        /// <summary>Sets a header of the current request (null removes it).</summary>
        public static void SetHeader(string name, string value)
        {
            var headers = Headers.Value ?? (Headers.Value = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));
            if (value == null) headers.Remove(name); else headers[name] = value;
        }

        public string GetHeader(string name) => Headers.Value != null && Headers.Value.TryGetValue(name, out string value) ? value : null;

        public string GetMapPath(string virtualPath)
        {
            string root = Stubs.StubSettings.Get("ApplicationBasePath") ?? Path.GetTempPath();
            return Path.Combine(root, virtualPath.TrimStart('~', '/', '\\').Replace('/', Path.DirectorySeparatorChar));
        }
    }
}
