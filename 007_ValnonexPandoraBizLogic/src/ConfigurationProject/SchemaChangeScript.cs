/*
 * Holds one user-supplied database schema change script: its content stream, script type, name,
 * forced mode, the kind of object it changes, and an optional forced major, minor and build
 * number. The parameterless constructor leaves ChangeObjectType at Undefined. The full constructor
 * sets every property except ForcedScriptNumber, which stays at three nulls.
 */
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using System.IO;
using Valnonex.Pandora.Contracts.ConfigurationProject;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject
{
	/// <summary>
	/// Класс, описывающий пользовательский скрипт изменения схемы БД.
	/// </summary>
    public class SchemaChangeScript
    {
        /// <summary>
        /// The stream is stored as given; this class neither reads, rewinds nor disposes it.
        /// </summary>
        public Stream Content { get; set; }
        public SchemaScriptType ScriptType { get; set; }
        public string Name { get; set; }
        public SchemaScriptMode ForceMode { get; set; }
        public ChangeObjectType ChangeObjectType { get; set; } = ChangeObjectType.Undefined;
		public (int? Major, int? Minor, int? Build) ForcedScriptNumber { get; set; }

        public SchemaChangeScript()
        { }

        public SchemaChangeScript(Stream content, SchemaScriptType scriptType, string name, SchemaScriptMode forceMode, ChangeObjectType changeObjectType = ChangeObjectType.Undefined)
        {
            Content = content;
            ScriptType = scriptType;
            Name = name;
            ForceMode = forceMode;
            ChangeObjectType = changeObjectType;
        }
    }
}
