/*
 * Holds one schema script's type, file name and mode, together with the name, version numbers,
 * change object type and package version that the base info class keeps.
 */
namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    public class ConfigCreatorInfo : ScriptUninstallInfoBase
    {
        public SchemaScriptType ScriptType;
        public string Filename;
        public SchemaScriptMode Mode;

        /// <summary>
        /// Name, version numbers, change object type and package version go to the base; only the
        /// three script fields are stored here.
        /// </summary>
        public ConfigCreatorInfo(string name, int major, int minor, int build, SchemaScriptType scriptType, string filename, SchemaScriptMode mode, ChangeObjectType changeObjectType, string packageVersion) : base(name, major, minor, build, changeObjectType, packageVersion)
        {
            ScriptType = scriptType;
            Filename = filename;
            Mode = mode;
        }
    }
}
