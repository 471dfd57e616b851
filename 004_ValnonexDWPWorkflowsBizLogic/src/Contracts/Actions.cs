using System;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;

namespace Valnonex.DWP.Workflows.Contracts.DataContracts.Actions
{
    /// <summary>The editor (designer control) of an action property (pickup DWPWorkflowActionPropertyPickupDesigner).</summary>
    public enum FlowActionPropertyEditorType
    {
        Property = 0,
        TextArea = 1,
        Check = 2,
        Number = 3,
        Enumeration = 4,
        Ci = 5,
        PropertyProvider = 6,
        Controller = 7,
        DynamicAttribute = 8,
        EntitySchemaItemPath = 9,
        MultipleEnumerationSelectSQL = 10,
        ReferenceList = 11,
        CO = 12,
        CO_RU_CONDITION = 13
    }

    /// <summary>A property of a flow action (trigger or step).</summary>
    public class FlowActionPropertyInfo
    {
        public string Name { get; set; }
        public ParameterDataType DataType { get; set; }
        public bool IsMultiple { get; set; }
        public string EntityName { get; set; }
        public string EditorConfig { get; set; }

        /// <summary>The editor configuration read as the object picker's (class, display expression, fragment ids).</summary>
        [Newtonsoft.Json.JsonIgnore]
        public Valnonex.DWP.Workflows.Contracts.Editors.ObjectEditorConfiguration EditorConfiguration =>
            string.IsNullOrEmpty(EditorConfig) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<Valnonex.DWP.Workflows.Contracts.Editors.ObjectEditorConfiguration>(EditorConfig);
        public Guid Id { get; set; }
        public string TechnicalName { get; set; }
        public string Title { get; set; }
        public string EditorTitle { get; set; }
        public string Description { get; set; }
        public FlowActionPropertyEditorType Editor { get; set; }
        public string RequiredGroup { get; set; }
        public bool Required { get; set; }
        public bool Hidden { get; set; }
        public bool IsOutput { get; set; }
        public bool IsCi { get; set; }
        public string TakeCiFromProperty { get; set; }
        public Guid? TakeFromProperty { get; set; }

        /// <summary>The CLR type (full name) of the objects an output property holds.</summary>
        public string TargetObjectType { get; set; }
    }

    /// <summary>A flow action (trigger or step) of the catalogue.</summary>
    public class FlowActionInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string TechnicalName { get; set; }
        public string Description { get; set; }
        public string CaptionTemplate { get; set; }
        public bool IsTrigger { get; set; }
        public Guid? Category { get; set; }
        public int? IntegrationContext { get; set; }
        public FlowActionImplementationType ImplementationType { get; set; }
        public Guid? WorkflowActivity { get; set; }
        public Guid? XamlWorkflow { get; set; }
        public string PowershellScript { get; set; }
        public FlowActionPropertyInfo[] Properties { get; set; } = Array.Empty<FlowActionPropertyInfo>();
    }

    /// <summary>A built-in action implemented by a WF4 activity type.</summary>
    public class ActivityActionInfo : FlowActionInfo
    {
        public string ActivityTypeName { get; set; }

        /// <summary>The activity type (null when it cannot be loaded).</summary>
        [Newtonsoft.Json.JsonIgnore]
        public Type ActivityType => ActivityTypeName == null ? null : Type.GetType(ActivityTypeName);
    }

    /// <summary>What an action is implemented by: an activity, a released XAML workflow or a PowerShell script.</summary>
    public class FlowActionImplementationMethod
    {
        public Guid? WorkflowActivity { get; set; }
        public Guid? XamlWorkflow { get; set; }
        public string PowershellScript { get; set; }
    }

    public class FlowActionImplementationInfo
    {
        public FlowActionImplementationPropertyInfo[] Properties { get; set; } = Array.Empty<FlowActionImplementationPropertyInfo>();
        public string[] Errors { get; set; }
    }

    public class FlowActionImplementationPropertyInfo
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public bool IsOutput { get; set; }
        public bool IsMultiple { get; set; }
        public bool Required { get; set; }
        public bool SkipAutoAdding { get; set; }
        public bool OnlyStatic { get; set; }
        public ParameterDataType DataType { get; set; }
        public string OriginalDataType { get; set; }
        public string EntityName { get; set; }
        public FlowActionPropertyEditorType Editor { get; set; }
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Xaml.Transformation
{
    using System.Collections.Generic;
    using System.Reflection;
    using Newtonsoft.Json;
    using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
    using Valnonex.DWP.Workflows.Contracts.Document;

    /// <summary>An action property with the activity property it is set on.</summary>
    public class ActivityPropertyInfo : FlowActionPropertyInfo
    {
        /// <summary>The activity's CLR property (set while building the workflow).</summary>
        [JsonIgnore]
        public PropertyInfo PropertyInfo { get; set; }
    }

    /// <summary>State shared by the transformers while one document is turned into a workflow.</summary>
    public class TransformationContext
    {
        public FlowDocumentModel Document { get; protected set; }

        // Made on first use: OutputVariable holds a WF4 variable, so a context that is only read (as on Mono,
        // where WF4 is missing) never loads it.
        private object _outputVariables;

        public List<OutputVariable> OutputVariables => (List<OutputVariable>)(_outputVariables ??= new List<OutputVariable>());
    }
}
