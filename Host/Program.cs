using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valnonex.Hosting;

namespace Valnonex.Host
{
    /// <summary>
    /// The start of the application server: builds the platform, runs each module's registrator and
    /// serves <c>list</c> and <c>call [--new json] &lt;type&gt; &lt;method&gt; [json ...]</c>, from the
    /// command line or, with no arguments, one command a line from standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // the folder the Host starts in: the start moves into the server's bin folder
            string workFolder = Directory.GetCurrentDirectory();
            var settings = ConfigurationManager.AppSettings.AllKeys.ToDictionary(k => k, k => ConfigurationManager.AppSettings[k]);
            // relative paths: the files the Host ships beside the program, the folders a run makes under the working folder
            string[] shipped = { "SeedSql", "EmpirumServerObjects", "WebServiceCatalogServices", "SilverbackTags" };
            foreach (string key in shipped.Concat(new[] { "ApplicationBasePath", "BlobFolder", "DataProcessing.DataPath" }))
                if (settings.TryGetValue(key, out string path) && !string.IsNullOrEmpty(path) && !Path.IsPathRooted(path))
                    settings[key] = Path.Combine(shipped.Contains(key) ? baseDir : workFolder, path);

            List<Assembly> modules = Directory.GetFiles(baseDir, "Valnonex.*.dll")
                .Where(f => !f.EndsWith("Valnonex.Platform.Stubs.dll"))
                .Select(Assembly.LoadFrom).ToList();
            DependencyContainer container = Stubs.PlatformBootstrap.Start(settings, modules);
            var commands = new Commands(container, modules, workFolder);

            if (args.Length > 0)
                return commands.Run(args);
            int result = 0;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                result = commands.Run(Commands.Split(line));
            }
            return result;
        }
    }
}
