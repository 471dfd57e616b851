/*
 * Resolves repository assembly paths by merging a JSON mapping file from the application bin
 * folder with the .dll files in the configured assemblies folder. The mapping list is obtained
 * through the cache provider under CacheKey, with LoadFromJson passed as its loader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Valnonex.Common.Collections;
using Valnonex.Hosting.Contracts.DependencyResolver;
using Newtonsoft.Json;
using talnerex.SPS.Config;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class RepositorySettingsWrapper : IRepositorySettings
    {
        private const string BinaryComponentsMigrationFileName = "productAssembliesMapping.json";
        private const string CacheKey = "ProductAssembliesCacheKey";

        private readonly List<AssembliesData> _assembliesData;
       
        public string AssembliesFolder => RepositorySettings.AssembliesFolder;

        public RepositorySettingsWrapper()
        {
            _assembliesData = ServiceLocator.Current.GetInstance<ICacheProvider>()
                .Create<string, List<AssembliesData>>().AddOrGetExisting(CacheKey, LoadFromJson);
        }

        /// <summary>
        /// Example: for "lib\Foo.dll", the name Foo.dll is compared case-insensitively with the
        /// file name of each mapped path. A match returns that mapped path made absolute; otherwise
        /// the result is AssembliesFolder\Foo.dll made absolute.
        /// </summary>
        public string GetFullAssemblyPath(string fileName)
        {
            var fileNameClean = Path.GetFileName(fileName);
            var resultAssembly = _assembliesData.FirstOrDefault(x => x.AssemblyName.Equals(fileNameClean, StringComparison.OrdinalIgnoreCase));
            return Path.GetFullPath(resultAssembly?.ActualAssemblyPath ?? Path.Combine(AssembliesFolder, fileNameClean));
        }

        public IEnumerable<string> GetAllAssemblies()
        {
            // Mapped entries marked as resource assemblies, and mapped paths that do not exist on
            // disk, are left out.
            var assembliesPaths = _assembliesData.Where(x => !x.IsResourceAssembly).Select(x => Path.GetFullPath(x.ActualAssemblyPath)).Where(File.Exists);
            var fromDirectory = Directory.EnumerateFiles(AssembliesFolder, "*.dll");
            // The final Distinct drops paths that differ only in letter case and keeps the first
            // one seen, with folder files coming before mapped ones.
            return fromDirectory.Union(assembliesPaths).Distinct(new CaseInsensitiveComparer());
        }

        private static List<AssembliesData> LoadFromJson()
        {
            var filePath = Path.Combine(Provider.Instance.ApplicationBinFolder, BinaryComponentsMigrationFileName);

            if (!File.Exists(filePath))
            {
                // A missing mapping file raises ArgumentException instead of yielding an empty
                // list.
                throw new ArgumentException($"{BinaryComponentsMigrationFileName} not found.");
            }

            // Null JSON values and unknown members are ignored during deserialization.
            return JsonConvert.DeserializeObject<List<AssembliesData>>(File.ReadAllText(filePath), new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            });
        }

        private class AssembliesData
        {
            public string AssemblyName => new FileInfo(ActualAssemblyPath).Name;
            public bool IsResourceAssembly { get; set; }
            public string ActualAssemblyPath { get; set; }
        }

        private class CaseInsensitiveComparer : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                return string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
            }

            public int GetHashCode(string obj)
            {
                return obj.ToLowerInvariant().GetHashCode();
            }
        }
    }
}
