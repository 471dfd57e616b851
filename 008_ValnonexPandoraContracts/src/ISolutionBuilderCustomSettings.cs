namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Prefix settings for custom schema objects.
    /// </summary>
    public interface ISolutionBuilderCustomSettings
    {
        /// <summary>
        /// Name stream prefix for custom object name generation/forms of this server. Custom named prefixed will be backup and can be restored if packages are updated. Default prefix is used if setting is not presented.
        /// </summary>
        string CustomSchemaObjectsPrefix { get; }
    }
    
}
