/*
 * Declares the int-backed codes for which kind of artifact a configuration project change touches.
 * Every value is set explicitly, so the numbers stay the same when they are stored or cast as
 * plain int.
 */
namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    /// <summary>
    /// What kind of artifact changed(property, layout etc)
    /// </summary>
    public enum ConfigurationProjectChangeAffectedArtifactType : int
    {
        /// <summary>
        /// Numbering starts at 1, so an int of 0 matches no member and the enum's default value has
        /// no name.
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
        /// The value jumps to 20, so the ints 11 through 19 have no member and cast to unnamed
        /// values.
        /// </summary>
        ObjectFragments = 20,
        // Members the business logic (part 007) uses.
        ATTRIBUTE_TYPE = 1000,
        /// <summary>
        /// The second block runs without gaps from 1000 (ATTRIBUTE_TYPE) to 1042. Look-alike names
        /// are distinct values that never compare equal, for example Fragment (4) and Fragments
        /// (1014), ObjectRelations (10) and ObjectRelation (1024), and Property (1) and Properties
        /// (1027).
        /// </summary>
        AttributeProperty = 1001,
        BasicSchemaObjectWithClasses = 1002,
        ButtonBarButton = 1003,
        Calendar = 1004,
        Class = 1005,
        Classifier = 1006,
        Container = 1007,
        Customization = 1008,
        DATA_CLASS = 1009,
        DataDefinitionAttribute = 1010,
        DataDefinitionRelation = 1011,
        DataFragment = 1012,
        Datatype = 1013,
        Fragments = 1014,
        Function = 1015,
        LayoutHtml = 1016,
        LayoutJavascript = 1017,
        LayoutStylesheet = 1018,
        MenuItem = 1019,
        Method = 1020,
        Object = 1021,
        ObjectFragment = 1022,
        ObjectIds = 1023,
        ObjectRelation = 1024,
        Objectclass = 1025,
        Procedure = 1026,
        Properties = 1027,
        RELATED_CLASS = 1028,
        RELATIONSHIP_TYPE = 1029,
        RelationAttribute = 1030,
        RelationData = 1031,
        RelationMetaInformation = 1032,
        Resources = 1033,
        Role = 1034,
        SchemaDataDefinition = 1035,
        StoredFunction = 1036,
        StoredProcedure = 1037,
        Theme = 1038,
        User = 1039,
        ValnonexRelCiToClass = 1040,
        View = 1041,
        WidgetProperty = 1042,
    }
}
