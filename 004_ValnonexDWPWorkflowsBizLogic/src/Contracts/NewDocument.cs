using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Connections;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Items;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Parameters;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DWP.Workflows.Contracts.NewDocument
{
    /// <summary>
    /// The flow document as the release reads it: trigger and actions with typed parameters, the connections
    /// between them, and the workflow variables the generated flowchart gets.
    /// </summary>
    public class FlowDocument
    {
        public FlowTrigger Trigger { get; set; }

        public FlowAction[] Actions { get; set; } = Array.Empty<FlowAction>();

        [JsonIgnore]
        public List<FlowVariable> Variables { get; set; } = new List<FlowVariable>();
    }

    /// <summary>A variable of the generated flowchart.</summary>
    public class FlowVariable
    {
        public FlowVariable(string name, Type type, Variable xamlVariable)
        {
            Name = name;
            Type = type;
            XamlVariable = xamlVariable;
        }

        public string Name { get; set; }
        public Type Type { get; set; }
        public Variable XamlVariable { get; set; }
    }

    /// <summary>The kind of a node of an expression builder value.</summary>
    public enum NodeValueType
    {
        Normal = 0,
        ReferenceValue = 1,
        FunctionValue = 2,
        Operation = 3,
        Attribute = 4,
        Function = FunctionValue
    }

    /// <summary>One node of an expression builder input: its kind and value.</summary>
    public class ExpressionBuilderValueInfo
    {
        public NodeValueType NodeType { get; set; }
        public ExpressionBuilderValue Value { get; set; }
    }

    /// <summary>A static value of an expression builder node: a plain value, an object (id and type) or a pickup value.</summary>
    public class StaticValue
    {
        public object Value { get; set; }
        public Guid ObjectId { get; set; }
        public string ReferenceTo { get; set; }
        public int? EnumerationValue { get; set; }
    }

    /// <summary>The value of an expression builder node: static, a variable (an earlier output), or a function call.</summary>
    public class ExpressionBuilderValue
    {
        public ParameterDataType Type { get; set; }
        public JToken Value { get; set; }
        public string VariableName { get; set; }
        public string TargetClassName { get; set; }
        public string SourceActionId { get; set; }
        public string SourcePropertyName { get; set; }
        public string SourceDataDefinition { get; set; }
        public DynamicItemValue[] Items { get; set; }
        public FunctionValue Function { get; set; }

        [JsonIgnore]
        public StaticValue StaticValue { get; set; }
    }

    /// <summary>An expression builder value that follows schema items (attributes, relations) from a source.</summary>
    public class DynamicValueItemDescriptor : ExpressionBuilderValue
    {
    }

    public class DataTypeConfiguration
    {
        public string DataDefinition { get; set; }
    }

    /// <summary>One step of a path through the schema: the attribute or relation id (Value) and where it starts.</summary>
    public class DynamicItemValue
    {
        public string Value { get; set; }
        public string ClassName { get; set; }
        public string ParentDataDefinition { get; set; }
        public ParameterDataType? DataType { get; set; }
        public DataTypeConfiguration DataTypeConfiguration { get; set; }

        [JsonIgnore]
        public SchemaObject SchemaElement { get; set; }
    }

    public class FunctionParameter
    {
        public string Name { get; set; }
        public ExpressionBuilderValueInfo[] RawValue { get; set; } = Array.Empty<ExpressionBuilderValueInfo>();

        [JsonIgnore]
        public FlowItemParameter[] Value { get; set; }
    }

    /// <summary>A call of a designer function.</summary>
    public class FunctionValue
    {
        public string Name { get; set; }
        public FunctionParameter[] Parameters { get; set; } = Array.Empty<FunctionParameter>();

        [JsonIgnore]
        public FlowFunctionFullInfo Descriptor { get; set; }
    }

    /// <summary>A condition: one comparison (Left, operator, Right) and nested items, joined by the logical operator.</summary>
    public class ConditionItem
    {
        public LogicalOperator LogicalOperator { get; set; }
        public ConditionOperator ConditionOperator { get; set; }
        public ExpressionBuilderValueInfo[] Left { get; set; }
        public ExpressionBuilderValueInfo[] Right { get; set; }
        public ConditionItem[] Items { get; set; } = Array.Empty<ConditionItem>();

        /// <summary>The nested items that are comparisons.</summary>
        [JsonIgnore]
        public IEnumerable<ConditionItem> Conditions => Items.Where(i => i.Left?.Length > 0);

        /// <summary>The nested items that are groups.</summary>
        [JsonIgnore]
        public IEnumerable<ConditionItem> Groups => Items.Where(i => !(i.Left?.Length > 0));
    }

    /// <summary>A value of an action input that names another action's output (a reference to resolve with a get_object step).</summary>
    public class InternalReferenceDescriptor
    {
        public InternalReferenceDescriptor(ExpressionBuilderValue source, ObjectEditorConfiguration targetConfiguration = null)
        {
            Source = source;
            TargetConfiguration = targetConfiguration;
            Items = source?.Items ?? Array.Empty<DynamicItemValue>();
            ValueType = source?.Type ?? ParameterDataType.None;
        }

        public ExpressionBuilderValue Source { get; }
        public ObjectEditorConfiguration TargetConfiguration { get; }
        public DynamicItemValue[] Items { get; }
        public string SourceActionId => Source?.SourceActionId;
        public string SourcePropertyName => Source?.SourcePropertyName;
        public string TargetClassName => Source?.TargetClassName;
        public bool IsFunctionParameter { get; set; }
        public ParameterDataType ValueType { get; set; }
        public string VariableName { get; set; }
        public string Expression { get; set; }

        /// <summary>Points the source value at the variable the get_object step fills.</summary>
        public void FillSourceProperties()
        {
            if (Source == null)
                return;
            Source.VariableName = VariableName;
            Source.Type = ValueType;
        }
    }

    public interface IDocumentService
    {
        FlowDocument Create(string inputJson);
    }

    public interface IFunctionService
    {
        FlowFunctionFullInfo GetFunction(string name);
        string GetFunctionValue(FunctionValue function, bool asString = false);
    }

    public interface IConditionService
    {
        string ToCondition(FlowDocument document, ConditionItem condition, Code.Syntax target = Code.Syntax.VB);
    }

    public interface IReferenceService
    {
        InternalReferenceDescriptor[] GetReferences(FlowItemParameter parameter);
        List<InternalReferenceDescriptor> EnrichActionReferences(FlowDocument document, List<InternalReferenceDescriptor> actionReferences);
    }

    public interface IParameterService
    {
        void MapPropertiesToParameters(FlowDocument document, FlowAction action, Activity activity);
        FlowItemParameter ParseParameter(FlowItemParameterRaw parameter);
    }

    /// <summary>Turns an object configuration input (fragments, multi-fragments, relations) into the activity's ObjectConfiguration.</summary>
    public interface IObjectConfigurationParametersService
    {
        Valnonex.Workflows.Activities.Common.Data.ManageObjects.ObjectConfiguration ProcessObjectConfigurationDtoParameters(FlowDocument document, Valnonex.Workflows.Activities.ActivityBase activity, FlowItemParameterExpressionBuilder expressionBuilderDto);
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Exceptions
{
    /// <summary>A flow document that cannot be turned into a workflow.</summary>
    public class TransformationException : Exception
    {
        public TransformationException(string message) : base(message)
        {
        }
    }
}

namespace Valnonex.DWP.Workflows.Contracts.NewDocument.Connections
{
    public enum FlowItemConnectionType
    {
        Default = 0,
        Input = 1,
        True = 2,
        False = 3,
        Merge = 4,
        LoopItem = 5
    }

    public class FlowItemConnection
    {
        public string Target { get; set; }
        public FlowItemConnectionType Type { get; set; }
    }

    /// <summary>The connections of an item: the items before it, after it, the merge point and the loop body start.</summary>
    public class FlowItemConnections
    {
        public FlowItemConnection[] Previous { get; set; } = Array.Empty<FlowItemConnection>();
        public FlowItemConnection[] Next { get; set; } = Array.Empty<FlowItemConnection>();
        public FlowItemConnection[] Merge { get; set; } = Array.Empty<FlowItemConnection>();
        public FlowItemConnection[] LoopStart { get; set; } = Array.Empty<FlowItemConnection>();
    }
}

namespace Valnonex.DWP.Workflows.Contracts.NewDocument.Items
{
    /// <summary>A trigger or action of the document.</summary>
    public abstract class FlowItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string CustomTitle { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public FlowItemConnections Connections { get; set; } = new FlowItemConnections();

        /// <summary>The inputs as stored by the designer (parsed into Parameters on load).</summary>
        [JsonProperty("Parameters")]
        public FlowItemParameterRaw[] RawInputParameters { get; set; }

        [JsonIgnore]
        public FlowItemParameter[] Parameters { get; set; }

        [JsonIgnore]
        public FlowActionInfo Descriptor { get; set; }

        public FlowItemParameter GetParameter(string name) => Parameters?.FirstOrDefault(p => p.Name == name);
    }

    public class FlowTrigger : FlowItem
    {
    }

    public class FlowAction : FlowItem
    {
        /// <summary>The flowchart node the action is turned into.</summary>
        [JsonIgnore]
        public FlowNode ActivityNode { get; set; }
    }

    /// <summary>An Assign step the release adds (e.g. the approval trigger's booking ids).</summary>
    public class InternalAssignFlowAction : FlowAction
    {
        public string Value { get; set; }
        public string To { get; set; }
        public Type TargetType { get; set; }
    }

    /// <summary>A step the release adds to read the fields other steps reference from an object.</summary>
    public class InternalGetObjectFlowAction : FlowAction
    {
        public List<InternalReferenceDescriptor> Fields { get; set; } = new List<InternalReferenceDescriptor>();
        public string SchemaObjectName { get; set; }
        public string TargetIdExpression { get; set; }
        public bool TargetIdIsVariable { get; set; }
    }
}

namespace Valnonex.DWP.Workflows.Contracts.NewDocument.Parameters
{
    /// <summary>How a stored input is written.</summary>
    public enum PropertyValueType
    {
        ExpressionBuilder = 0,
        Expression = 1,
        Parameters = 2,
        ConditionObject = 3
    }

    public enum Direction
    {
        Input = 0,
        Output = 1
    }

    /// <summary>An input or output of an item.</summary>
    public abstract class FlowItemParameter
    {
        public string Name { get; set; }
        public PropertyValueType Type { get; set; }
        public bool IsArray { get; set; }
        public Direction Direction { get; set; }

        [JsonIgnore]
        public FlowActionPropertyInfo Descriptor { get; set; }
    }

    /// <summary>An input as stored, before parsing.</summary>
    public class FlowItemParameterRaw : FlowItemParameter
    {
        [JsonProperty("Value")]
        public JToken RawValue { get; set; }
    }

    /// <summary>A text template with inserted values ({0}, {1} ...).</summary>
    public class FlowItemParameterExpression : FlowItemParameterExpressionBuilder
    {
        public string Template { get; set; }
    }

    /// <summary>Values built with the expression builder (and, for objects, their DTO members).</summary>
    public class FlowItemParameterExpressionBuilder : FlowItemParameter
    {
        public ExpressionBuilderValueInfo[] Values { get; set; } = Array.Empty<ExpressionBuilderValueInfo>();
        public Dictionary<string, FlowItemParameter[]> Dto { get; set; }

        /// <summary>The first value.</summary>
        public ExpressionBuilderValue Value => Values?.FirstOrDefault()?.Value;

        public IEnumerable<StaticValue> StaticValues => Values?.Select(v => v.Value?.StaticValue).Where(v => v != null) ?? Enumerable.Empty<StaticValue>();
    }

    public class FlowItemParameterCondition : FlowItemParameter
    {
        public ConditionItem Value { get; set; }
    }

    /// <summary>Named values of an object parameter.</summary>
    public class FlowItemParameterParameters : FlowItemParameter
    {
        public Dictionary<string, ExpressionBuilderValueInfo[]> Parameters { get; set; } = new Dictionary<string, ExpressionBuilderValueInfo[]>();
    }

    /// <summary>An output: the variable it is written to.</summary>
    public class FlowItemOutputParameter : FlowItemParameter
    {
        public FlowItemOutputParameter()
        {
            Direction = Direction.Output;
        }

        public ParameterDataType DataType { get; set; }
        public string DefaultValue { get; set; }
        public string VariableName { get; set; }
    }
}
