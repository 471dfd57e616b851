namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    /// <summary>
    /// What kind of artifact changed(property, layout etc)
    /// </summary>
    public enum ConfigurationProjectChangeAffectedArtifactType : int
    {
        /// <summary>
        /// Values are explicit and have gaps; keep them stable.
        /// </summary>
        Property = 1,
        Attribute = 2,
        DataDefinition = 3,
        Fragment = 4,
        Localization = 5,
        LayoutView = 6,
        Relation = 7,
        ConfigurationItem = 8,
        Audience = 9,
        ObjectRelations = 10,
        /// <summary>
        /// Set to 20, not 11.
        /// </summary>
        ObjectFragments = 20,
    }
}
