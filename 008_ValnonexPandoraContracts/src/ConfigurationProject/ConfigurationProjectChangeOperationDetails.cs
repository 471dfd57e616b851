using System;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    /// <summary>
    /// Bits 0 to 3 hold Flags; the kind is shifted by 12, or set as a single bit in other ranges.
    /// Example: ProtectionLevel = 8192 | 6 = 8198.
    /// </summary>
    [Flags]
    public enum ConfigurationProjectChangeOperationDetails : int
    {
        // A - "Added"
        // C - "Changed",
        // D - "Deleted"
        // R - remove logs
        UpdateName = 1 << 12,  //CI: name changed
        /// <summary>
        /// 2 &lt;&lt; 12 is 8192.
        /// </summary>
        ProtectionLevel = 2 << 12 | (int)Flags.DC, //DC - Schema: "AdditionalDescription"
        DisplayNameChanged = 3 << 12 | (int)Flags.DC, //DC - Schema: DisplayName
        DescriptionChanged = 4 << 12 | (int)Flags.DC, //DC - Schema: Description
        DisplayExpression = 5 << 12 | (int)Flags.DC, //DC - Schema: DisplayExpression of CI
        AutoNumbering = 6 << 12 | (int)Flags.C,  //C - CI: Auto-numbering added
        ChangeAutoNumbering = 8 << 12 | (int)Flags.C,  //C - CI: Auto-numbering changed
        EnableArchiveSchema = 9 << 12 | (int)Flags.C,  //C - CI: Link to archiving schema changed
        ArchivingExpression = 16 << 12 | (int)Flags.C,  //C - Archiving expression changed
        /// <summary>
        /// Has the same kind number, 23, as ChangeHistory; only the flag bits tell them apart.
        /// </summary>
        ArchiveCleanupEnabled = 23 << 12 | (int)Flags.C, //C -  Schema: ArchiveCleanupEnabled changed
        ArchiveCleanupExpression = 24 << 12 | (int)Flags.C,  //C - Cleanup expression changed
        StateGroup = 17 << 12 | (int)Flags.C,  //C - Schema: State-definition exchanged
        StateAttribute = 18 << 12 | (int)Flags.C, //C - Schema: Attribute for state changed
        UuxIcon = 19 << 12 | (int)Flags.C, //C - Schema: uux.Icon
        UuxColor = 22 << 12 | (int)Flags.C, //C - Schema: uux.Color
        /// <summary>
        /// 23 &lt;&lt; 12 | D gives 94210.
        /// </summary>
        ChangeHistory = 23 << 12 | (int)Flags.D,  //D - CI: History changed
        SupportMultipleCurrencies = 20 << 12 | (int)Flags.C, //C - Schema: IsMultipleCurrencyEnabled
        AddActionPosition = 21 << 12 | (int)Flags.C,    // C - Schema: Add Action position changed
        /// <summary>
        /// 1 &lt;&lt; 21 is 2097152, above the shifted kind range.
        /// </summary>
        RightDisplayExpression = 1 << 21 | (int)Flags.R, //R - Schema: DisplayExpression of CI
        LeftDisplayExpression = 1 << 20 | (int)Flags.R, //R - Schema: DisplayExpression of CI
        /// <summary>
        /// AR | 16 = 25.
        /// </summary>
        GeneralChange = (int)Flags.AR | (1 << 4),
        /// <summary>
        /// A | 32 = 33.
        /// </summary>
        DefaultValue = (int)Flags.A | (1 << 5), //A - A-CM: Property/Attribute/DataDefinition-default added
        Resize = (int)Flags.A | (1 << 6), //A - A-CM: Attribute size changed
        AllowNull = (int)Flags.A | (1 << 7), //A - A-CM: allow null
        ChangeHistoryAttribute = (int)Flags.A | (1 << 8), //A - CM - Schema: ChangeHistoryEnabled of Attribute - Alarm! can influence FRG's!
        /// <summary>
        /// Bit 9 is left unused between 8 and 10.
        /// </summary>
        LanguageDependency = (int)Flags.A | (1 << 10), //A - A-CM: Property/Attribute/DataDefinition-default changed to LanguageDependency
        ContainsHtml = (int)Flags.A | (1 << 11), //A - A-CM: Property/Attribute/DataDefinition-default changed to ContainsHtml,
        // Members the business logic (part 007) uses.
        ADD_POSITION = 1 << 24,
        ADD_POSITION_ACTIVATION = 2 << 24,
        ALIAS = 3 << 24,
        ARCHIVE_CLEANUP = 4 << 24,
        ARCHIVE_CLEANUP_ACTIVATION = 5 << 24,
        ARCHIVE_CLEANUP_DEFINITION = 6 << 24,
        AttributeAllowNullChanged = 7 << 24,
        AttributeDefaultValueChanged = 8 << 24,
        AttributeDescriptionChanged = 9 << 24,
        AttributeDisableHistoryChanged = 10 << 24,
        AttributeDisplayTextChanged = 11 << 24,
        AttributeLanguageDependentChanged = 12 << 24,
        AttributeMetainfoChanged = 13 << 24,
        AttributeSizeChanged = 14 << 24,
        BASIC_INFOMATION_SET = 15 << 24,
        BASIC_INFOMATION_SET_MANDATORY = 16 << 24,
        COLOR = 17 << 24,
        COLOR_SET = 18 << 24,
        ClonedDataDefinition = 19 << 24,
        ConfigurationItemArchiveExpressionChanged = 20 << 24,
        ConfigurationItemArchiveUsageEnabledChanged = 21 << 24,
        ConfigurationItemAutoNumberChanged = 22 << 24,
        ConfigurationItemAutoNumberSettingsChanged = 23 << 24,
        ConfigurationItemBasicSchemaObjectActionPosChanged = 24 << 24,
        ConfigurationItemBasicSchemaObjectArchiveCleanupEnabledChanged = 25 << 24,
        ConfigurationItemBasicSchemaObjectArchiveCleanupExpressionChanged = 26 << 24,
        ConfigurationItemBasicSchemaObjectColorChanged = 27 << 24,
        ConfigurationItemBasicSchemaObjectIconChanged = 28 << 24,
        ConfigurationItemBasicSchemaObjectStateAttrChanged = 29 << 24,
        ConfigurationItemBasicSchemaObjectStatesChanged = 30 << 24,
        ConfigurationItemBasicSchemaObjectUUCChanged = 31 << 24,
        ConfigurationItemDescriptionChanged = 32 << 24,
        ConfigurationItemDisplayExpressionChanged = 33 << 24,
        ConfigurationItemDisplayTextChanged = 34 << 24,
        ConfigurationItemProtectionLevel = 35 << 24,
        DEFAULT_VALUE_1 = 36 << 24,
        DISPLAY = 37 << 24,
        DataDefinitionDescriptionChanged = 38 << 24,
        DataDefinitionDisplayTextChanged = 39 << 24,
        DataDefinitionMetaInfoChanged = 40 << 24,
        DataDefinitionProtectionLevelChanged = 41 << 24,
        HTML_ACTIVATION = 42 << 24,
        ICON = 43 << 24,
        ICON_SET = 44 << 24,
        INTERN_NAME_CHANGE_1 = 45 << 24,
        LANGUAGE_DEPENDENT_ACTIVATION = 46 << 24,
        LENGTH_PRECISION_VALUE = 47 << 24,
        MEHRWAEHRUNGS_ACTIVATION = 48 << 24,
        MINIMUM_MAXIMUM_VALUE = 49 << 24,
        NOT_CHANGEABLE = 50 << 24,
        NO_SHOW = 51 << 24,
        OBJECT_NUMBERING = 52 << 24,
        OBJECT_NUMBERING_ACTIVATION = 53 << 24,
        OBJECT_NUMBERING_DEACTIVATION = 54 << 24,
        PREFIX = 55 << 24,
        RelationDescriptionChanged = 56 << 24,
        RelationDisplayTextChanged = 57 << 24,
        SUPPORT_MULTIPLE_CURRENCIES = 58 << 24,
        VERSION_HISTORY = 59 << 24,
        VERSION_HISTORY_ACTIVATION = 60 << 24,
        VERSION_HISTORY_DEFINITION = 61 << 24,
        WORKFLOW = 62 << 24,
        WORKFLOW_DEFINITION = 63 << 24,
        WORKFLOW_NIVEAU = 64 << 24,
        WORKFLOW_NIVEAU_DEFINITION = 65 << 24,
    }

    /// <summary>
    /// These flags only control if change log entry must remove
    /// </summary>
    enum Flags : int
    {
        /// <summary>
        /// The low four bits combine with the detail values.
        /// </summary>
        A = 1 << 0, //Added
        D = 1 << 1, //Deleted
        C = 1 << 2, //Changed,
        R = 1 << 3, //Remove log
        /// <summary>
        /// Combined value 7.
        /// </summary>
        ADC = A|D|C,
        AR = A|R,
        DC = D|C
    }
}
