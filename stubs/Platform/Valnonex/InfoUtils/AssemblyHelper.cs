// Stand-in for the application platform: the installation's assembly folders, listed from the disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Valnonex.InfoUtils
{
    public class AssemblyHelper : IAssemblyHelper
    {
        public string BinDir => "bin";

        public string SvcDir => "svc\\bin";

        public string ServiceRepositoryDir => "ServiceRepository";

        public string PackageDir(Guid packageId) => Path.Combine("Packages", packageId.ToString());

        public Dictionary<string, Dictionary<string, string>> ReadProductAssembliesList(string rootDir)
        {
            var result = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            foreach (var dir in new[] { BinDir, SvcDir, ServiceRepositoryDir })
            {
                var path = Path.Combine(rootDir, dir.Replace('\\', Path.DirectorySeparatorChar));
                result[dir] = Directory.Exists(path)
                    ? Directory.GetFiles(path, "*.dll").ToDictionary(Path.GetFileName, f => f, StringComparer.OrdinalIgnoreCase)
                    : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }
            return result;
        }
    }
}
