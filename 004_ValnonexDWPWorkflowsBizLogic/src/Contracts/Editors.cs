using System;
using System.Collections.Generic;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;

namespace WorkflowBuilder.Custom.Configurations.Editors
{
    /// <summary>Editor configuration of properties that pick schema items: the data definition (class) and its display expression.</summary>
    public class SchemaEditorConfiguration
    {
        public string Dd { get; set; }
        public string DisplayExpression { get; set; }
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Editors
{
    using WorkflowBuilder.Custom.Configurations.Editors;

    /// <summary>The JSON configuration of a property editor (FlowActionPropertyInfo.EditorConfig).</summary>
    public interface IFlowActionEditorConfiguration
    {
    }

    public interface IFlowActionSchemaEditorConfiguration : IFlowActionEditorConfiguration
    {
    }

    /// <summary>Configuration of the object picker: the class the objects come from.</summary>
    public class ObjectEditorConfiguration : SchemaEditorConfiguration, IFlowActionSchemaEditorConfiguration
    {
        /// <summary>Pass the object's fragment (class row) id instead of the object id.</summary>
        public bool TransformToFragmentId { get; set; }

        /// <summary>True when neither a class nor a display expression is configured.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsEmpty => string.IsNullOrEmpty(Dd) && string.IsNullOrEmpty(DisplayExpression);
    }

    /// <summary>Configuration of the enumeration picker: the pickup class.</summary>
    public class EnumEditorConfiguration : SchemaEditorConfiguration, IFlowActionSchemaEditorConfiguration
    {
    }

    public class FlowActionEditorContext
    {
        public FlowDocumentModel Document { get; set; }
    }

    /// <summary>Computes the display value of a property value for one editor type.</summary>
    public interface IFlowActionEditor
    {
        string Name { get; }
        IFlowActionEditorConfiguration Configuration { get; }
        IFlowActionEditor InitContext(FlowActionEditorContext context);
        void InitConfiguration(string json);
        object GetDisplayValue(ValuePlaceholder valuePlaceholder, FlowActionPropertyInfo actionProperty, FlowActionItemBase documentAction);
    }

    public interface IFlowActionEditorContainer
    {
        void Register(Func<IFlowActionEditor> designerFactory);
        IFlowActionEditor Get(string name);
    }

    public interface IFlowActionEditorFactory
    {
        IFlowActionEditor GetEditor(FlowActionPropertyEditorType editorType, FlowActionEditorContext context);
        IFlowActionEditor GetEditorWithConfiguration(FlowActionPropertyInfo propertyInfo, FlowActionEditorContext context);
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Exceptions.Descriptors
{
    using Valnonex.DWP.Workflows.Contracts.Editors;

    public class FlowActionEditorDescriptorNotFoundException : Exception
    {
        public FlowActionEditorDescriptorNotFoundException(string name) : base($"Editor '{name}' is not registered.")
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class FlowActionEditorDescriptorRegisterException : Exception
    {
        public FlowActionEditorDescriptorRegisterException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public FlowActionEditorDescriptorRegisterException(IFlowActionEditor editor, string message) : base(message)
        {
            Editor = editor;
        }

        public IFlowActionEditor Editor { get; }
    }
}
