/*
 * Install strategy that orders a project's changes by script build, then by date within a group.
 * It registers each change's generated scripts under an "install" folder through one
 * XmlConfigCreator. Scripts from the second and later changes in a group get an index suffix. Post
 * scripts come from each change's final scripts. The XML config and the registered-script list are
 * read after registration, and the list feeds the uninstall strategy.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges;
using Valnonex.Pandora.Contracts.ConfigurationProject;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    using ConfigurationProject = global::Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProject;

    public class ScriptsStrategyInstallation : ScriptsStrategyBase
    {
        private const string ScriptDirectory = "install";
        private const string SchemaScriptXml = "install.xml";
        private int _innerGroupIndex;
        private readonly XmlConfigCreator _xmlConfigCreator;

        public ScriptsStrategyInstallation(ConfigurationProject project) : base(project)
        {
            _xmlConfigCreator = new XmlConfigCreator(project.Name, 2, 1, 1, ScriptDirectory);
        }

        public override void StartNewGroup()
        {
            _innerGroupIndex = 0;
        }

        public override IEnumerable<(Stream Stream, string Name)> GetXmlConfigFiles()
        {
            Stream configStream = _xmlConfigCreator.GetConfigFile();
            yield return (configStream, SchemaScriptXml);
        }

        public override IEnumerable<IConfigurationProjectChange> OrderedChanges() => Project.Changes.OrderBy(c => c.SchemaScriptBuild);

        public override IEnumerable<IConfigurationProjectChange> OrderChangesInGroup(IEnumerable<IConfigurationProjectChange> changes) => changes.OrderBy(c => c.Date);

        public override IEnumerable<(Stream Stream, string Name, string Identity)> GetPostScripts(IScriptGeneratorFabric fabric)
        {
            // Last() throws on an empty change list; post scripts are registered with the major
            // and minor version of the last change in list order, not in build order.
            var lastChange = Project.Changes.Last();
            foreach (var change in Project.Changes.OrderBy(c => c.SchemaScriptBuild))
            {
                // The generator is disposed only after all its yielded scripts are consumed,
                // because the using block spans the yields.
                using (var generator = fabric.GetScriptGenerator(change))
                {
                    var scripts = generator.GetFinalScripts();
                    var scriptsWithExtendedNames = _xmlConfigCreator.RegisterScripts(scripts, change, lastChange.SchemaScriptMajor, lastChange.SchemaScriptMinor);

                    foreach (var (content, name, directory) in scriptsWithExtendedNames)
                    {
                        yield return (content, name, directory);
                    }
                }
            }
        }

        public List<ScriptUninstallInfo> GetRegisteredScripts() => _xmlConfigCreator.GetRegisteredScripts();

        protected override IEnumerable<SchemaChangeScript> GetScripts(IConfigurationProjectChange change, IScriptGeneratorFabric fabric)
        {
            if (change is ConfigurationProjectObjectChange obj)
            {
                // Object changes receive the project's id before their scripts are generated.
                obj.ProjectId = Project.ObjectId;
            }
            return fabric.GetScriptGenerator(change).GetScripts();
        }

        protected override IEnumerable<SchemaChangeScript> PrepareScripts(SchemaChangeScript[] scripts)
        {
            // An empty batch returns here, so the suffix counter does not advance for it.
            if (!scripts.Any()) yield break;
            foreach (var script in scripts)
            {
                // Example: in one group the first change keeps "Name", the second yields "Name_1",
                // the third "Name_2".
                if (_innerGroupIndex > 0)
                {
                    script.Name = $"{script.Name}_{_innerGroupIndex}";
                }
                yield return script;
            }

            // Runs only once the caller has enumerated every script, since this is an iterator.
            _innerGroupIndex++;
        }

        protected override IEnumerable<(Stream Stream, string Name, string Identity)> RegisterScripts(IEnumerable<SchemaChangeScript> preparedScripts, IConfigurationProjectChange change)
        {
            return _xmlConfigCreator.RegisterScripts(preparedScripts, change, change.SchemaScriptMajor, change.SchemaScriptMinor, change.SchemaScriptBuild);
        }
    }
}
