namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public class ControlObjectPickerPropertyEditor : ControlPropertyEditor
    {
        public ControlObjectPickerPropertyEditor()
        {
            Type = ControlPropertyEditorType.ObjectPicker;
        }

        /// <summary>
        /// UseObjectId and UseMultiSelect default to false.
        /// </summary>
        public bool UseObjectId { get; set; }

        public bool UseMultiSelect { get; set; }

        /// <summary>
        /// Type name for which objects will be loaded.
        /// </summary>
        public string EntityClassName { get; set; }

        /// <summary>
        /// Comma-separated list of supported datadefinition names.
        /// </summary>
        public string AllowedTypes { get; set; }

        /// <summary>
        /// Name of the property, that contains type name for which objects will be loaded.
        /// </summary>
        public string EntityClassNameRelatedFromProperty { get; set; }

        public string FilterExpression { get; set; }
    }
}
