/*
 * Sends each change's uninstall scripts into one of two XML configurations: SoBu-object scripts go
 * to the uninstall directory, and all others go to uninstall_data. The others include the merged
 * update and localization scripts, whose object type is Undefined. Changes are visited from the
 * highest build down, and builds are registered inverted so that later builds get lower numbers.
 * GetPostScripts adds a final SQL script for each configuration that deletes SchemaScripts rows
 * for the given entries, registered at build int.MaxValue. GetXmlConfigFiles returns the data
 * configuration and then the SoBu one.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Valnonex.Pandora.Contracts.ConfigurationProject;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    using ConfigurationProject = Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProject;

    public class ScriptsStrategyUnInstallation : ScriptsStrategyBase
    {
        /// <summary>
        /// May be null or empty, in which case GetPostScripts yields nothing.
        /// </summary>
        private readonly List<ScriptUninstallInfo> _scriptsToUninstall;
        private readonly XmlConfigCreator _xmlConfigCreatorData;
        private readonly XmlConfigCreator _xmlConfigCreatorSobu;

        private const string SchemaScriptDirectoryUninstallSobu = "uninstall";
        private const string SchemaScriptDirectoryUninstallData = "uninstall_data";

        private const string ScriptXmlUninstallSobu = "uninstall.xml";
        private const string ScriptXmlUninstallData = "uninstall_data.xml";

        public ScriptsStrategyUnInstallation(ConfigurationProject project, List<ScriptUninstallInfo> scriptsToUninstall)
            : base(project)
        {
            _scriptsToUninstall = scriptsToUninstall;
            // Both creators get the same project name and numbers and differ only in their target
            // directory.
            _xmlConfigCreatorData = new XmlConfigCreator(project.Name, 2, 1, 1, SchemaScriptDirectoryUninstallData);
            _xmlConfigCreatorSobu = new XmlConfigCreator(project.Name, 2, 1, 1, SchemaScriptDirectoryUninstallSobu);
        }

        public override IEnumerable<IConfigurationProjectChange> OrderedChanges()
        {
            return Project.Changes.OrderByDescending(c => c.SchemaScriptBuild);
        }

        public override IEnumerable<IConfigurationProjectChange> OrderChangesInGroup(IEnumerable<IConfigurationProjectChange> changes)
        {
            // Within a group, the most recent change comes first.
            return changes.OrderByDescending(c => c.Date);
        }

        public override IEnumerable<(Stream Stream, string Name, string Identity)> GetPostScripts(IScriptGeneratorFabric fabric)
        {
            // This is an iterator, so nothing is registered until the caller enumerates it. SoBu
            // entries are handled before the rest, and a subset with no entries produces no
            // script.
            if (_scriptsToUninstall == null || !(_scriptsToUninstall.Count > 0)) yield break;
            var sobuScript = GetFinalUninstallScript(_scriptsToUninstall.Where(s => s.ChangeObjectType == ChangeObjectType.SoBuObject).ToList(),
                _xmlConfigCreatorSobu,
                Project.ObjectId,
                "UnregisterInstallScripts_Sobu");

            if (sobuScript.Stream != null) yield return sobuScript;

            var dataScript = GetFinalUninstallScript(_scriptsToUninstall.Where(s => s.ChangeObjectType != ChangeObjectType.SoBuObject).ToList(),
                _xmlConfigCreatorData,
                Project.ObjectId,
                "UnregisterInstallScripts_Data");

            if (dataScript.Stream != null) yield return dataScript;
        }

        public override IEnumerable<(Stream Stream, string Name)> GetXmlConfigFiles()
        {
            var configStreamData = _xmlConfigCreatorData.GetConfigFile();
            // Each config stream is fetched only when enumeration reaches it, so the data
            // configuration is read before the SoBu one.
            yield return (configStreamData, ScriptXmlUninstallData);
            var configStreamSobu = _xmlConfigCreatorSobu.GetConfigFile();
            yield return (configStreamSobu, ScriptXmlUninstallSobu);
        }
        
        protected override IEnumerable<(Stream Stream, string Name, string Identity)> RegisterScripts(
            IEnumerable<SchemaChangeScript> preparedScripts, IConfigurationProjectChange change)
        {
            // Materialized once so the two filters below don't each enumerate the incoming
            // sequence again.
            var schemaChangeScripts = preparedScripts as SchemaChangeScript[] ?? preparedScripts.ToArray();
            // Registration with the creators happens only when the result of RegisterChange is
            // enumerated. Builds are stored as int.MaxValue minus the build, so builds 5 and 6
            // become 2147483642 and 2147483641, which reverses their order.
            foreach (var script in _xmlConfigCreatorSobu.RegisterScripts(
                schemaChangeScripts.Where(script => script.ChangeObjectType == ChangeObjectType.SoBuObject), change, change.SchemaScriptMajor, change.SchemaScriptMinor, int.MaxValue - change.SchemaScriptBuild))
            {
                yield return script;
            }

            foreach (var script in _xmlConfigCreatorData.RegisterScripts(
                schemaChangeScripts.Where(script => script.ChangeObjectType != ChangeObjectType.SoBuObject), change, change.SchemaScriptMajor,
                change.SchemaScriptMinor, int.MaxValue - change.SchemaScriptBuild))
            {
                yield return script;
            }
        }

        protected override IEnumerable<SchemaChangeScript> GetScripts(IConfigurationProjectChange change, IScriptGeneratorFabric fabric)
        {
            return fabric.GetScriptGenerator(change).GetUninstallScripts();
        }

        protected override IEnumerable<SchemaChangeScript> PrepareScripts(SchemaChangeScript[] scripts)
        {
            if (!scripts.Any()) yield break;
            foreach (var script in scripts)
            {
                var scriptTuple = script;
                // Adds AlwaysInstall while keeping any flags already set in ForceMode.
                scriptTuple.ForceMode |= SchemaScriptMode.AlwaysInstall;
                yield return scriptTuple;
            }
        }

        private (Stream Stream, string Name, string Identity) GetFinalUninstallScript(
            List<ScriptUninstallInfo> scriptsToUnregister, XmlConfigCreator xmlConfigCreator, System.Guid projectId, string scriptName)
        {
            // An empty list gives an all-null tuple, which GetPostScripts skips.
            if (scriptsToUnregister.Count == 0)
            {
                return (null, null, null);
            }

            var cleanUpScript = GenerateCleanUpScript(scriptsToUnregister, projectId);
            // Build int.MaxValue is never below an inverted build made from a non-negative build
            // number.
            var xmlChange = new ConfigurationProjectChangeDetails
            {
                SchemaScriptBuild = int.MaxValue,
                ArtifactType = ConfigurationProjectChangeArtifactType.XmlConfig,
                Operation = ConfigurationProjectChangeOperation.Create
            };
            // Reuses the major and minor numbers of the creator's first registered script; if
            // there are none, the last entry of the list supplies them.
            var existingScripts = xmlConfigCreator.GetRegisteredScripts();
            if (existingScripts.Count > 0)
            {
                var script = existingScripts.First();
                xmlChange.SchemaScriptMajor = script.Major;
                xmlChange.SchemaScriptMinor = script.Minor;
            }
            else
            {
                xmlChange.SchemaScriptMajor = scriptsToUnregister.Last().Major;
                xmlChange.SchemaScriptMinor = scriptsToUnregister.Last().Minor;
            }

            // Only the first tuple the creator returns for this single cleanup script is kept.
            return xmlConfigCreator.RegisterScripts(new[]
                    {new SchemaChangeScript(cleanUpScript, SchemaScriptType.Post, scriptName, SchemaScriptMode.AlwaysInstall, ChangeObjectType.Undefined)},
                    xmlChange, xmlChange.SchemaScriptMajor, xmlChange.SchemaScriptMinor, xmlChange.SchemaScriptBuild)
                .First();
        }

        private Stream GenerateCleanUpScript(List<ScriptUninstallInfo> scriptsToUninstall, System.Guid projectId)
        {
            var cleanUpScript = new MemoryStream();
            var cleanUpScriptWriter = new StreamWriter(cleanUpScript);
            foreach (var script in scriptsToUninstall)
            {
                // One line per entry. For example, major 1, minor 2, build 3 and name Setup in
                // project G give a DELETE matching Major = 1, Minor = 2, Build = 3 and Name =
                // 'G_Setup', prefixed by the package version in a SQL comment.
                cleanUpScriptWriter.WriteLine(
                    $"/*{script.PackageVersion}*/DELETE FROM SchemaScripts WHERE Major = {script.Major} AND Minor = {script.Minor} AND Build = {script.Build} " +
                    $"AND Type = '{script.ScriptType}' AND Name = '{projectId}_{script.Name}'");
            }

            // Flushing and rewinding make the returned stream hold every line and be read from the
            // start; the writer is not disposed, so the stream stays open.
            cleanUpScriptWriter.Flush();
            cleanUpScript.Position = 0;
            return cleanUpScript;
        }
    }
}
