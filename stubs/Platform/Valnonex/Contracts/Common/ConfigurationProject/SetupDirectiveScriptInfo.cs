// Stand-in for the application platform: a script run while a configuration package is installed.
namespace Valnonex.Contracts.Common.ConfigurationProject
{
    public class SetupDirectiveScriptInfo
    {
        public string Content { get; set; }
        public int ScriptType { get; set; }
        public int ScriptInstallationType { get; set; }
    }
}
