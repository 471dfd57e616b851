namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    /// <summary>How the installer applies a schema script.</summary>
    public enum SchemaScriptMode
    {
        None,
        Merge,
        XmImportCreation,
        AlwaysInstall
    }
}
