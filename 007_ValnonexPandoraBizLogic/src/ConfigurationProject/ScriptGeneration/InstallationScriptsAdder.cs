/*
 * Writes a configuration project's scripts and XML config files into an archive. When the project
 * has changes, it stamps unversioned changes with the project's current version and runs an
 * install strategy. An uninstall strategy always runs afterwards, seeded with the scripts the
 * install run registered. Each strategy is walked the same way: per-change script files by group,
 * then post scripts, then XML configs, with each stream disposed after it is added.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Valnonex.Pandora.Contracts.ConfigurationProject;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    using ConfigurationProject = global::Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProject;

    public class InstallationScriptsAdder : IPackageFileAdder
    {
        private readonly IScriptGeneratorFabric _scriptGeneratorFabric;

        public InstallationScriptsAdder(IScriptGeneratorFabric scriptGeneratorFabric)
        {
            _scriptGeneratorFabric = scriptGeneratorFabric;
        }

        public void AddFiles(ConfigurationProject project, IArchiveCreator archiveCreator)
        {
            ScriptsStrategyInstallation installStratgy = null;
            if (project.Changes?.Any() == true)
            {
                SetProjectVersionForNewChanges(project);
                installStratgy = new ScriptsStrategyInstallation(project);
                AddFiles(installStratgy, archiveCreator);
            }
            // The uninstall strategy must be built after the install run, because it reads the
            // scripts that run registered; with no changes it gets an empty list.
            var removeStrategy = new ScriptsStrategyUnInstallation(project, installStratgy?.GetRegisteredScripts() ?? new List<ScriptUninstallInfo>());
            AddFiles(removeStrategy, archiveCreator);
        }

        private void AddFiles(ScriptsStrategyBase strategy, IArchiveCreator archiveCreator)
        {
            // Groups are keyed on build number and the script's schema name, falling back to the
            // change's schema name when that is null; groups keep the strategy's ordering by first
            // occurrence.
            var sortedByBuildNumberChanges = strategy.OrderedChanges().GroupBy(c => new
            {
                c.SchemaScriptBuild,
                SchemaName = c.SchemaScriptName ?? c.SchemaName
            });
            foreach (var change in sortedByBuildNumberChanges)
            {
                // Resets per-group state, such as the install strategy's name suffix counter,
                // before each group.
                strategy.StartNewGroup();
                var orderedInnerGroupChanges = strategy.OrderChangesInGroup(change);
                foreach (var innerChange in orderedInnerGroupChanges)
                {
                    var fileStreams = strategy.RegisterChange(innerChange, _scriptGeneratorFabric);
                    foreach (var (schemaScriptStream, name, folder) in fileStreams)
                    {
                        using (schemaScriptStream)
                            Add(archiveCreator, name, schemaScriptStream, folder);
                    }
                }
            }

            var postScriptStreams = strategy.GetPostScripts(_scriptGeneratorFabric);

            foreach (var (postStream, name, folder) in postScriptStreams)
            {
                using (postStream)
                    Add(archiveCreator, name, postStream, folder);
            }

            var xmlFiles = strategy.GetXmlConfigFiles();
            foreach (var (xmlConfigStream, configFilename) in xmlFiles)
            {
                using (xmlConfigStream)
                    Add(archiveCreator, configFilename, xmlConfigStream);
            }
        }

        private void Add(IArchiveCreator archiveCreator, string name, Stream content, string folder = "")
        {
            // Rewinds so the archive reads the whole content even if the stream was left at its
            // end after writing.
            content.Position = 0;
            var key = string.IsNullOrWhiteSpace(folder) ? name : Path.Combine(folder, name);
            archiveCreator.AddToArchive(key, content);
        }

        private void SetProjectVersionForNewChanges(ConfigurationProject project)
        {
            project.Changes.ForEach(change =>
            {
                // Only changes whose major version is null or 0 are stamped; changes that already
                // have a version keep it.
                if (change.MajorPackageVersion == null || change.MajorPackageVersion == 0)
                {
                    change.MajorPackageVersion = project.MajorCurrentVersion;
                    change.MinorPackageVersion = project.MinorCurrentVersion;
                }
            });
        }
    }
}
