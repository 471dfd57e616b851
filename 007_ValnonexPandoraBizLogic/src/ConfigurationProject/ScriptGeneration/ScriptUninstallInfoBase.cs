/*
 * Holds, in public fields, one script's name, major, minor and build numbers, change object type
 * and package version; the constructor copies each argument unchanged.
 */
namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    public class ScriptUninstallInfoBase
    {
        public string Name;
        public int Major, Minor, Build;
        public ChangeObjectType ChangeObjectType;
        public string PackageVersion;

        public ScriptUninstallInfoBase(string name, int major, int minor, int build, ChangeObjectType changeObjectType, string packageVersion)
        {
            Name = name;
            Major = major;
            Minor = minor;
            Build = build;
            ChangeObjectType = changeObjectType;
            PackageVersion = packageVersion;
        }
    }
}
