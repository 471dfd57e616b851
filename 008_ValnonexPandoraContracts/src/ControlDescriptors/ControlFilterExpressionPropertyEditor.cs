namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public class ControlFilterExpressionPropertyEditor : ControlPropertyEditor
    {

        /// <summary>
        /// The constructor fixes the editor type.
        /// </summary>
        public ControlFilterExpressionPropertyEditor() { Type = ControlPropertyEditorType.ExpressionFilter; }

        /// <summary>
        /// Name of the property that stores the data definition (e.g. used to fill the list of available filter properties in the filter expression editor)
        /// </summary>
        public string DataDefinitionPropertyName { get; set; }

        /// <summary>
        /// Name of the property that stores the actual filter expression
        /// </summary>
        public string FilterPropertyName { get; set; }
    }
}
