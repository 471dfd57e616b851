namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    /// <summary>The kind of a package script; it decides the script's folder and install order.</summary>
    public enum SchemaScriptType
    {
        Type,
        Class,
        DataDefinition,
        DataDefinitionRelation,
        Relation,
        Pickup,
        Loc,
        XmlConfig,
        Data,
        MergeData,
        RunOnce,
        Update,
        Post,
        Delete
    }
}
