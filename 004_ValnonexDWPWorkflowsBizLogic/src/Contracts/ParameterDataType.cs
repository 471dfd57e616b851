namespace Valnonex.DWP.Workflows.Contracts.DataContracts.Actions
{
    /// <summary>
    /// Data type of a flow item parameter, an action property, a function parameter or a schema attribute
    /// (one list for all of them).
    /// </summary>
    public enum ParameterDataType
    {
        None = 0,
        Unknown,
        String,
        Text,
        UnicodeText,
        CustomValue,
        Boolean,
        Bool,
        NullableBool,
        YesNo,
        Integer,
        Int,
        Long,
        Decimal,
        Double,
        Single,
        Float,
        Real,
        Amount,
        Money,
        Currency,
        Date,
        DateTime,
        Time,
        Duration,
        Period,
        Guid,
        ObjectId,
        Enum,
        Enumeration,
        Pickup,
        PickupObject,
        PickupObjectDropDown,
        ListBox,
        ListBoxMultiSelect,
        MessageBox,
        AttentionTab,
        Object,
        ObjectCollection,
        ObjectCondition,
        ComplianceRule,
        ConfigurationItem,
        Ci,
        Class,
        Relation,
        InformationObject,
        PropertyName,
        PropertyProvider,
        Hashtable,
        KeyValueList,
        List,
        Binary,
        FileName,
        Variant
    }
}

namespace Valnonex.DWP.Workflows.Contracts.DataContracts.Actions
{
    /// <summary>
    /// Data type of a stored action property (pickup DWPWorkflowActionPropertyPickupDataType); its values are those
    /// of <see cref="ParameterDataType"/>, so a stored value converts to it directly.
    /// </summary>
    public enum ActionParameterDataType
    {
        UnicodeText = ParameterDataType.UnicodeText,
        CustomValue = ParameterDataType.CustomValue,
        Boolean = ParameterDataType.Boolean,
        ListBox = ParameterDataType.ListBox,
        ListBoxMultiSelect = ParameterDataType.ListBoxMultiSelect,
        Currency = ParameterDataType.Currency,
        DateTime = ParameterDataType.DateTime,
        Decimal = ParameterDataType.Decimal,
        Integer = ParameterDataType.Integer,
        PickupObject = ParameterDataType.PickupObject,
        PickupObjectDropDown = ParameterDataType.PickupObjectDropDown,
        ComplianceRule = ParameterDataType.ComplianceRule,
        ConfigurationItem = ParameterDataType.ConfigurationItem,
        MessageBox = ParameterDataType.MessageBox,
        AttentionTab = ParameterDataType.AttentionTab
    }

    /// <summary>How a flow action is implemented.</summary>
    public enum FlowActionImplementationType
    {
        Activity = 0,
        Xaml = 1,
        PowerShell = 2
    }
}
