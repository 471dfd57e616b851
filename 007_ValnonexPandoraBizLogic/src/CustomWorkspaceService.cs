/*
 * Builds the list of custom workspace resource paths from the "workspaces" folder under the
 * configured web application path. It reads each subfolder's workspace.json, sorted by folder
 * name, and turns each listed resource into a relative path with a version query string. The
 * constructor runs the scan once, and ReReadCustomWorkspaces can be called again later to replace
 * CustomWorkspaces with a fresh array.
 */
using Valnonex.Common;
using Valnonex.Pandora.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;

namespace Valnonex.Pandora.BizLogic
{
    /// <summary>
    ///     Scans the file system for available custom workspaces
    /// </summary>
    public class CustomWorkspaceService : ICustomWorkspaceService
    {
        private readonly IConfigurationProvider _configurationProvider;

        /// <inheritdoc />
        public string[] CustomWorkspaces { get; private set; }

        private readonly object _lockObject = new object();

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="configurationProvider"></param>
        public CustomWorkspaceService(IConfigurationProvider configurationProvider)
        {
            _configurationProvider = configurationProvider;
            // The list is filled at construction, so a missing path setting makes construction
            // itself throw.
            ReReadCustomWorkspaces();
        }

        /// <inheritdoc />
        public void ReReadCustomWorkspaces()
        {
            var root = _configurationProvider["Valnonex.ServiceLayer-webApplicationPath"];
            if (string.IsNullOrEmpty(root))
            {
                throw new PandoraException("ConfigurationItemNotSet", "Configuration property `Valnonex.ServiceLayer-webApplicationPath` not set.");
            }

            // The lock serializes concurrent rescans; readers of CustomWorkspaces are not locked
            // and see whichever whole array was last assigned.
            lock (_lockObject)
            {
                // Only subfolders containing workspace.json are used; ordering by folder name
                // keeps the result order stable across rescans.
                CustomWorkspaces = new DirectoryInfo(Path.Combine(root, "workspaces")).EnumerateDirectories().Where(d => File.Exists(Path.Combine(d.FullName, "workspace.json")))
                    .OrderBy(d => d.Name).SelectMany(
                        d =>
                        {
                            var children = JsonConvert.DeserializeObject(File.ReadAllText(Path.Combine(d.FullName, "workspace.json"))) as JObject;
                            // JSON that is not an object, or has no "resources" key, contributes
                            // nothing for that folder.
                            if (children == null || !children.TryGetValue("resources", out var resources))
                            {
                                return Array.Empty<string>();
                            }

                            // An explicit "version" from workspace.json is used as-is for every
                            // resource of the folder.
                            string version = children.TryGetValue("version", out var v) ? v.ToString() : null;
                            return (resources as JArray)?.Select(item => { 
                                // Without a "version", the first resource's last-write time
                                // (two-digit year, then month and day, then hour and minute) is
                                // stored in the captured variable and reused for every later
                                // resource of that folder.
                                if(version==null) version = new FileInfo(Path.Combine(d.FullName, (string)item)).LastWriteTime.ToString("yy.MMdd.HHmm");
                                return $"workspaces/{d.Name}/{item}?version={version}";
                            }
                                ) ?? Array.Empty<string>();
                        }
                    ).ToArray();
            }
        }
    }
}
