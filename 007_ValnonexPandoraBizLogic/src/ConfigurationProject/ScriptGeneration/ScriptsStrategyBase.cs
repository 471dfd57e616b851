/*
 * Defines the shared pipeline that turns one project change into registered schema scripts,
 * leaving ordering, script generation, preparation and registration to subclasses. RegisterChange
 * asks the subclass for the change's scripts, strips characters not allowed in file names, and
 * drops scripts without content. It then lets the subclass prepare them. Every update script is
 * merged into one UpdateData script and every localization script into one Localization script,
 * and the combined list goes to RegisterScripts with the merged scripts placed after all others.
 */
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Valnonex.Pandora.Contracts.ConfigurationProject;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    using ConfigurationProject = Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProject;

    public abstract class ScriptsStrategyBase
    {
        protected readonly ConfigurationProject Project;
        protected ScriptsStrategyBase(ConfigurationProject project) => Project = project;

        public virtual void StartNewGroup()
        {
        }

        public abstract IEnumerable<IConfigurationProjectChange> OrderedChanges();
        public abstract IEnumerable<IConfigurationProjectChange> OrderChangesInGroup(IEnumerable<IConfigurationProjectChange> changes);
        public abstract IEnumerable<(Stream Stream, string Name, string Identity)> GetPostScripts(IScriptGeneratorFabric fabric);
        public abstract IEnumerable<(Stream Stream, string Name)> GetXmlConfigFiles();

        public IEnumerable<(Stream Stream, string Name, string Identity)> RegisterChange(IConfigurationProjectChange change, IScriptGeneratorFabric fabric)
        {
            var scripts = GetScripts(change, fabric)
                .Select(script =>
                {
                    // For example, a name of My/Script becomes MyScript, since / is an invalid
                    // file name character on every platform.
                    script.Name = RemoveIllegalCharacters(script.Name);
                    return script;
                })
                .Where(w => w.Content != null)
                .ToArray();

            // The merged scripts are built new, with mode None and an Undefined object type, so
            // settings a subclass's PrepareScripts puts on individual update or localization
            // scripts do not carry over to them.
            var preparedScripts = PrepareScripts(scripts).ToArray();

            var updateScripts = PrepareUpdateScripts(preparedScripts).ToArray();
            var preparedLocalizationScripts = PrepareLocalizationScripts(preparedScripts).ToArray();

            // Individual update and localization scripts are replaced by their merged forms; all
            // other scripts keep the order PrepareScripts gave them.
            var allScripts = preparedScripts.Where(x => x.ScriptType != SchemaScriptType.Loc && x.ScriptType != SchemaScriptType.Update)
                .Concat(updateScripts)
                .Concat(preparedLocalizationScripts);

            return RegisterScripts(allScripts, change);
        }

        private static IEnumerable<SchemaChangeScript> PrepareLocalizationScripts(SchemaChangeScript[] preparedScripts)
        {
            var scriptsContents = preparedScripts
                .Where(x => x.ScriptType == SchemaScriptType.Loc)
                .Select(x =>
                {
                    // Rewinds first because the stream may already have been read; the reader then
                    // takes everything up to the end.
                    x.Content.Position = 0;
                    return new StreamReader(x.Content).ReadToEnd();
                })
                .ToList();

            // No localization scripts means no merged script at all.
            if (scriptsContents.Count <= 0) return Enumerable.Empty<SchemaChangeScript>();
            
            var locaScript = new MemoryStream();
            var streamWriter = new StreamWriter(locaScript);

            var xmlCompactor = new XmlScriptCompactor();
            // The collected texts go to XmlScriptCompactor with the root name Data; the update
            // merge below does the same with NewDataSet and names its result UpdateData.
            streamWriter.Write(xmlCompactor.Compact("Data", scriptsContents));
            // Flush must come before the Length check: until then the text sits in the writer's
            // buffer, Length reads zero, and the script would be dropped.
            streamWriter.Flush();
            locaScript.Position = 0;
            
            // An empty compacted result yields no script rather than an empty one.
            return locaScript.Length == 0 
                ? Enumerable.Empty<SchemaChangeScript>() 
                : new[] {new SchemaChangeScript(locaScript, SchemaScriptType.Loc, "Localization", SchemaScriptMode.None, ChangeObjectType.Undefined)};
        }

        private static IEnumerable<SchemaChangeScript> PrepareUpdateScripts(SchemaChangeScript[] preparedScripts)
        {
            var scriptsContents = preparedScripts
                .Where(x => x.ScriptType == SchemaScriptType.Update)
                .Select(x =>
                {
                    x.Content.Position = 0;
                    return new StreamReader(x.Content).ReadToEnd();
                })
                .ToList();

            if (scriptsContents.Count <= 0) return Enumerable.Empty<SchemaChangeScript>();
            
            var updateScript = new MemoryStream();
            var streamWriter = new StreamWriter(updateScript);

            var xmlCompactor = new XmlScriptCompactor();
            streamWriter.Write(xmlCompactor.Compact("NewDataSet", scriptsContents));
            streamWriter.Flush();
            updateScript.Position = 0;
            
            return updateScript.Length == 0 
                ? Enumerable.Empty<SchemaChangeScript>() 
                : new[] {new SchemaChangeScript(updateScript, SchemaScriptType.Update, "UpdateData", SchemaScriptMode.None, ChangeObjectType.Undefined)};
        }

        protected abstract IEnumerable<SchemaChangeScript> GetScripts(IConfigurationProjectChange change, IScriptGeneratorFabric fabric);

        protected abstract IEnumerable<(Stream Stream, string Name, string Identity)> RegisterScripts(
            IEnumerable<SchemaChangeScript> preparedScripts, IConfigurationProjectChange change);

        protected abstract IEnumerable<SchemaChangeScript> PrepareScripts(SchemaChangeScript[] scripts);

        private static string RemoveIllegalCharacters(string name)
        {
            // Removes every occurrence of each character that Path.GetInvalidFileNameChars reports
            // for the current platform, so results can differ between Windows and other systems.
            foreach (var invalidFileNameChar in Path.GetInvalidFileNameChars())
            {
                var invalidChars = invalidFileNameChar.ToString();

                name = name.Replace(invalidChars, "");
            }

            return name;
        }
    }
}
