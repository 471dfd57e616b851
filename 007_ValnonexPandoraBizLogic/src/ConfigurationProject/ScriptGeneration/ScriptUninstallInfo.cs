/*
 * Uninstall record for one script: the name, version numbers, change object type and package
 * version kept by the base, plus a script type held as text.
 */
namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    public class ScriptUninstallInfo : ScriptUninstallInfoBase
    {        
        public string ScriptType;

        public ScriptUninstallInfo(string name, int major, int minor, int build, string scriptType, ChangeObjectType changeObjectType, string packageVersion) : base(name, major, minor, build, changeObjectType, packageVersion)
        {           
            ScriptType = scriptType;
        }
    }
}
