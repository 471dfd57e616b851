using System;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;

namespace Valnonex.DWP.Workflows.Contracts.DataContracts
{
    /// <summary>Type of a value in the flow data model: a data type, single or a list.</summary>
    public class FlowDataModelItemType
    {
        public ParameterDataType DataType { get; set; }
        public bool IsMultiple { get; set; }
        public string EntityName { get; set; }
    }

    public class FlowFunctionParameterInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public FlowDataModelItemType Type { get; set; }
    }

    /// <summary>A function offered to the expression builder.</summary>
    public class FlowFunctionInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public FlowFunctionParameterInfo[] Parameters { get; set; }
        public FlowDataModelItemType ReturnType { get; set; }
        public bool Enabled { get; set; }
    }

    /// <summary>A function with the fields only the server uses (its code and category value).</summary>
    public class FlowFunctionFullInfo : FlowFunctionInfo
    {
        public string Code { get; set; }
        public int CategoryValue { get; set; }
    }

    /// <summary>The signed-in designer's profile.</summary>
    public class ProfileData
    {
        public Guid LanguageId { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Icon { get; set; }
    }

    /// <summary>Message keys of the module (the key is its own text).</summary>
    public static class MessageCollection
    {
        public static string NoLicense => nameof(NoLicense);
    }
}

namespace Valnonex.DWP.Workflows.Contracts.DataContracts.Actions.Categories
{
    /// <summary>A category of flow actions.</summary>
    public class FlowActionCategoryInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
