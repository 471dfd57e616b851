using System;
using Newtonsoft.Json.Linq;
using Valnonex.Common.Collections;
using Valnonex.DWP.Workflows.BizLogic.Code;
using Valnonex.DWP.Workflows.BizLogic.Editors;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.BizLogic.NewTransformation;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Exceptions.Descriptors;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.RepositoryContracts;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Xunit;

namespace Valnonex.Tests.Part004
{
    /// <summary>The parts of the release and of the display values that run without WF4.</summary>
    public class ReleasePathTests : Part004Fixture
    {
        private FunctionService Functions => new FunctionService(Get<IFlowFunctionRepository>(), Get<ICacheProvider>(), new SyntaxService());

        private static ExpressionBuilderValueInfo[] Raw(ExpressionBuilderValue value) => new[] { new ExpressionBuilderValueInfo { NodeType = NodeValueType.ReferenceValue, Value = value } };

        // a function call becomes the function's VB code with its parameters filled in
        [Fact]
        public void GetFunctionValue_fills_the_function_code()
        {
            var upper = new FunctionValue { Name = "Upper", Parameters = new[] { new FunctionParameter { Name = "text", RawValue = Raw(new ExpressionBuilderValue { VariableName = "Trigger_Name" }) } } };
            Assert.Equal("Trigger_Name.ToUpper()", Functions.GetFunctionValue(upper));

            var literal = new FunctionValue { Name = "Upper", Parameters = new[] { new FunctionParameter { Name = "TEXT", RawValue = Raw(new ExpressionBuilderValue { Type = ParameterDataType.String, Value = new JValue("abc") }) } } };
            Assert.Equal("\"abc\".ToUpper()", Functions.GetFunctionValue(literal));

            var addDays = new FunctionValue
            {
                Name = "AddDays",
                Parameters = new[]
                {
                    new FunctionParameter { Name = "date", RawValue = Raw(new ExpressionBuilderValue { VariableName = "Start" }) },
                    new FunctionParameter { Name = "days", RawValue = Raw(new ExpressionBuilderValue { Type = ParameterDataType.Integer, Value = new JValue("3") }) }
                }
            };
            Assert.Equal("Start.AddDays(3)", Functions.GetFunctionValue(addDays));
            Assert.Equal("(Start.AddDays(3)).ToString(System.Globalization.CultureInfo.InvariantCulture)", Functions.GetFunctionValue(addDays, true));
            Assert.Null(Functions.GetFunction("Missing"));
        }

        // the VB syntax of casts and set checks
        [Fact]
        public void SyntaxService_writes_vb_casts_and_checks()
        {
            var syntax = new SyntaxService();
            Assert.Equal("CInt(\"5\")", syntax.ChangeType("5", typeof(int), false));
            Assert.Equal("New Guid(Id)", syntax.ChangeType("Id", typeof(Guid), true));
            Assert.Equal("String.IsNullOrEmpty(Name) <> True", syntax.GetIsSetExpression("Name", typeof(string)));
            Assert.Equal("Owner Is Nothing", syntax.GetIsNotSetExpression("Owner", typeof(object)));
        }

        // editors are found by name (an unknown name or a second editor of one name is an error) and show
        // the display value of a property value: nothing for a static yes/no value, no values for a value that is
        // not a value type. One test: the editors' names are static state.
        [Fact]
        public void Editors_are_resolved_by_name_and_display_values()
        {
            // in the registrator's order: the text editor derives from the common one
            var container = new FlowActionEditorContainer();
            container.Register(() => new FlowActionPropertyTextEditor(null));
            container.Register(() => new FlowActionPropertyCommonEditor(null));
            container.Register(() => new FlowActionPropertyBooleanEditor(null));
            var boolean = container.Get("Boolean");
            Assert.IsType<FlowActionPropertyBooleanEditor>(boolean);
            var common = container.Get("Common");
            Assert.IsType<FlowActionPropertyCommonEditor>(common);
            Assert.IsType<FlowActionPropertyTextEditor>(container.Get("wfdesigner-action-editor-string"));
            Assert.Throws<FlowActionEditorDescriptorNotFoundException>(() => container.Get("Missing"));

            var twice = new FlowActionEditorContainer();
            twice.Register(() => new FlowActionPropertyBooleanEditor(null));
            twice.Register(() => new FlowActionPropertyBooleanEditor(null));
            Assert.Throws<FlowActionEditorDescriptorRegisterException>(() => twice.Get("Boolean"));

            // editors made after the first ones keep their own names
            var again = new FlowActionEditorContainer();
            again.Register(() => new FlowActionPropertyCommonEditor(null));
            again.Register(() => new FlowActionPropertyBooleanEditor(null));
            Assert.IsType<FlowActionPropertyCommonEditor>(again.Get("Common"));

            var staticValue = "{{{\"Kind\":\"Expression\",\"IsStaticValue\":true,\"Expression\":\"true\"}}}".GetValuePlaceholder();
            Assert.Equal("", boolean.GetDisplayValue(staticValue, new FlowActionPropertyInfo(), null));
            Assert.Empty((string[])common.GetDisplayValue(new ValuePlaceholder("not json"), new FlowActionPropertyInfo(), null));
        }

        // a Float value is typed as a fractional number
        [Fact]
        public void Float_is_a_fractional_type() => Assert.Equal(typeof(float), ParameterDataType.Float.ToMostSuitableType());

        // a transformer is found by the activity property's type (an enum by the Enum entry)
        [Fact]
        public void TransformerExists_finds_transformers_by_type()
        {
            var transformers = Get<Valnonex.DWP.Workflows.Contracts.Transformation.IValueTransformerContainer>();
            Assert.True(transformers.TransformerExists(typeof(DateTime)));
            Assert.True(transformers.TransformerExists(typeof(DayOfWeek)));
        }
    }
}
