/*
 * Assigns version numbers and file names to generated schema scripts, and produces the XML
 * manifest that lists them. RegisterScripts names each script from the current major, minor and
 * build counters, or from its forced numbers, and records it through RegisterNewScript. When a
 * call registers any script, it then increments the build counter, so the next batch gets the next
 * build. GetConfigFile writes all recorded scripts, ordered by version, and GetRegisteredScripts
 * returns the same records for uninstall. The counters are instance state, so the order of
 * RegisterScripts calls decides the numbers scripts receive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Common;
using Valnonex.Contracts.Common.ConfigurationProject;
using ArtifactType = Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProjectChangeArtifactType;
using Operation = Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProjectChangeOperation;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    public class XmlConfigCreator
    {
        /// <summary>
        /// Kept in registration order; GetConfigFile sorts a copy and uses each entry's index to
        /// keep this order among equal versions.
        /// </summary>
        private readonly List<ConfigCreatorInfo> _registeredScripts = new List<ConfigCreatorInfo>();
        private readonly string _projectName;
        private int _currentMajor;
        private int _currentMinor;
        private int _currentBuild;
        private readonly string _schemaScriptDirectory;

        public XmlConfigCreator(string projectName, int major, int minor, int build, string schemaScriptDirectory = null)
        {
            _projectName = projectName;
            _currentMajor = major;
            _currentMinor = minor;
            _currentBuild = build;
            _schemaScriptDirectory = schemaScriptDirectory;
        }

        internal IEnumerable<(Stream content, string fileName, string scriptSchemaDirectory)> RegisterScripts(IEnumerable<SchemaChangeScript> scripts, 
            IConfigurationProjectChange change,
            int? majorVersion, int? minorVersion, int? buildVersion = null)
        {
            // A major of null or 0 keeps the current major and minor; minor is taken only together
            // with a non-zero major, while build is taken on its own.
            if (majorVersion.HasValue && majorVersion != 0)
            {
                _currentMajor = majorVersion.Value;
                if (minorVersion.HasValue)
                    _currentMinor = minorVersion.Value;
            }              

            if (buildVersion.HasValue)
                _currentBuild = buildVersion.Value;

            bool hasAnyScript = false;

            // ToArray runs the Select at once, so every script is registered and hasAnyScript is
            // set before the build increment below; a deferred query would run only after that
            // check.
            var result = scripts.Select(s =>
                {
                    // The name is escaped once for the file name and again for the registered
                    // name.
                    var fileName = CurrentScriptFileName(Valnonex.Common.AsqlHelper.Escape(s.Name), s.ScriptType, s.ForcedScriptNumber);
                    RegisterNewScript(fileName, s.ScriptType, Valnonex.Common.AsqlHelper.Escape(s.Name), change, s.ForceMode, s.ChangeObjectType, s.ForcedScriptNumber);
                    hasAnyScript = true;
                    return (s.Content, fileName, scriptSchemaDirectory: _schemaScriptDirectory);
                })
                .ToArray();

            if (hasAnyScript)
            {
                // Scripts without forced numbers in one call share a build number: three scripts
                // at 1.2.5 are all named 01-02-0005, and the next call starts at build 6.
                _currentBuild++;
            }

            return result;
        }

        internal IEnumerable<(Stream content, string fileName, string scriptSchemaDirectory)> RegisterScripts(IEnumerable<SchemaChangeScript> scripts, 
            IConfigurationProjectChange change)
        {
            // Uses the version stored on the change; RegisterNewScript fills those fields on the
            // first registration, so registering the same change again reuses that version.
            return RegisterScripts(scripts, change, change.SchemaScriptMajor, change.SchemaScriptMinor, change.SchemaScriptBuild);
        }

        public Stream GetConfigFile()
        {
            var stream = new System.IO.MemoryStream();
            var settings = new XmlWriterSettings
            {
                Encoding = Encoding.UTF8,
                CloseOutput = true,
                Indent = true,
                IndentChars = "\t",
                NewLineOnAttributes = false
            };

            var writer = XmlWriter.Create(stream, settings);

            writer.WriteStartElement("SchemaScripts");
            // List.Sort is not stable, so each script is paired with its registration index, which
            // the comparer uses as the last tie-breaker.
            var orderedScripts = _registeredScripts.Select((s, i) => (s, i)).ToList();
            orderedScripts.Sort(CompareScripts);

            orderedScripts.ForEach(script =>
            {
                var scriptInfo = script.s;

                // Without a schema script directory, the bare file name is written.
                var filePath = string.IsNullOrWhiteSpace(_schemaScriptDirectory) ?
                    scriptInfo.Filename :
                    Path.Combine(_schemaScriptDirectory, scriptInfo.Filename);

                writer.WriteStartElement("Script");

                writer.WriteAttributeString("Major", string.Format("{0}", scriptInfo.Major));
                writer.WriteAttributeString("Minor", string.Format("{0}", scriptInfo.Minor));
                writer.WriteAttributeString("Build", string.Format("{0}", scriptInfo.Build));

                writer.WriteAttributeString("Type", GetScriptFileType(scriptInfo.ScriptType));
                writer.WriteAttributeString("Name", scriptInfo.Name ?? "");

                if (!string.IsNullOrEmpty(scriptInfo.PackageVersion))
                {
                    writer.WriteAttributeString("PackageVersion", scriptInfo.PackageVersion ?? "");
                }

                // Mode is a set of flags: Merge adds Mode="Merge", AlwaysInstall adds
                // Register="false", and both may appear on one script.
                if ((scriptInfo.Mode & SchemaScriptMode.Merge) == SchemaScriptMode.Merge )
                {
                    writer.WriteAttributeString("Mode", "Merge");
                }
                if ((scriptInfo.Mode & SchemaScriptMode.AlwaysInstall) == SchemaScriptMode.AlwaysInstall)
                {
                    writer.WriteAttributeString("Register", "false");
                }
                writer.WriteAttributeString("FilePath", filePath ?? "");

                writer.WriteEndElement();
            });

            writer.WriteEndElement();
            // The writer is flushed but not closed, so the memory stream stays open; resetting its
            // position to 0 lets the caller read from the start.
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Orders by Major, then Minor, then Build, then registration index; numbers are compared,
        /// so build 10 sorts after build 9.
        /// </summary>
        private static int CompareScripts((ConfigCreatorInfo script, int index) value1, (ConfigCreatorInfo script, int index) value2)
        {
            var info1 = value1.script;
            var info2 = value2.script;

            return info1.Major != info2.Major
                    ? info1.Major < info2.Major ? -1 : 1
                    : (info1.Minor != info2.Minor
                        ? info1.Minor < info2.Minor ? -1 : 1
                        : (info1.Build != info2.Build ? info1.Build < info2.Build ? -1 : 1 : (value1.index < value2.index ? -1 : value1.index == value2.index ? 0 : 1)));
        }

        /// <summary>
        /// Merge mode is added for full exports and for updates of a data definition, except on
        /// MergeData scripts; AlwaysInstall is added when the change requires a full import. The
        /// registered name is the project name, an underscore, and the script name without its
        /// extension.
        /// </summary>
        private void RegisterNewScript(string fileName, SchemaScriptType scriptType, string name, IConfigurationProjectChange change, SchemaScriptMode forceMode, ChangeObjectType changeObjectType, (int? major, int? minor, int? build) forcedBuildNumber)
        {
            var scriptName = Path.GetFileNameWithoutExtension(name);

            var mode = forceMode;
            if (change.FullExport || ((ArtifactType)change.ArtifactType == ArtifactType.DataDefinition && (Operation)change.Operation == Operation.Update))
            {
                if (scriptType != SchemaScriptType.MergeData)
                {
                    mode |= SchemaScriptMode.Merge;
                }
            }
            if (change.AlwaysFullImport)
            {
                mode |= SchemaScriptMode.AlwaysInstall;
            }
            var major = forcedBuildNumber.major ?? _currentMajor;
            var minor = forcedBuildNumber.minor ?? _currentMinor;
            var build = forcedBuildNumber.build ?? _currentBuild;
            // Set only when both parts are present: 3 and 1 give "3.1".
            var packageVersion = (change.MajorPackageVersion == null || change.MinorPackageVersion == null) ? null : change.MajorPackageVersion + "." + change.MinorPackageVersion;
            _registeredScripts.Add(new ConfigCreatorInfo(_projectName + "_" + scriptName, major, minor, build, scriptType, fileName, mode, changeObjectType, packageVersion));
            // The first script registered for a change that has no major version stamps its
            // version and name on the change; later scripts leave these fields unchanged.
            if (change.SchemaScriptMajor == null || change.SchemaScriptMajor == 0)
            {
                change.SchemaScriptMajor = major;
                change.SchemaScriptMinor = minor;
                change.SchemaScriptBuild = build;
                change.SchemaScriptName = scriptName;
            }
        }
        public List<ScriptUninstallInfo> GetRegisteredScripts()
        {
            return _registeredScripts.Select(s =>
                new ScriptUninstallInfo(s.Name, s.Major, s.Minor, s.Build, GetScriptFileType(s.ScriptType), s.ChangeObjectType, s.PackageVersion)).ToList();
        }

        /// <summary>
        /// Major 1, minor 2, build 7, name Orders and type Data give "01-02-0007 Orders.dat"; D2
        /// and D4 pad shorter numbers but do not cut longer ones.
        /// </summary>
        private string CurrentScriptFileName(string name, SchemaScriptType scriptType, (int? major, int? minor, int? build) forcedBuildNumber)
        {
            var major = forcedBuildNumber.major ?? _currentMajor;
            var minor = forcedBuildNumber.minor ?? _currentMinor;
            var build = forcedBuildNumber.build ?? _currentBuild;
            return $"{major:D2}-{minor:D2}-{build:D4} {name}.{GetScriptFileType(scriptType)}";
        }

        private static string GetScriptFileType(SchemaScriptType scriptType)
        {
            switch (scriptType)
            {
                case SchemaScriptType.Data:
                    return "dat";
                case SchemaScriptType.Post:
                    return "post";
                case SchemaScriptType.Delete:
                    return "del";
                case SchemaScriptType.Type:
                    return "type";
                case SchemaScriptType.Class:
                    return "class";
                case SchemaScriptType.Pickup:
                    return "pickup";
                case SchemaScriptType.Relation:
                    return "relation";
                case SchemaScriptType.XmlConfig:
                    return "xml";
                case SchemaScriptType.Update:
                    return "update";
                case SchemaScriptType.Loc:
                    return "loc";
                case SchemaScriptType.MergeData:
                    return "merge";
                default:
                    // Any unlisted script type throws, whether the call comes from naming a file
                    // or from writing the manifest.
                    throw new ArgumentOutOfRangeException(nameof(scriptType), scriptType, null);
            }
        }
    }
}
