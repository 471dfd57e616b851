/*
 * Attaches object configuration settings to a property: a mode that the only constructor requires,
 * a flag for requiring multiple fragments, and the inherited mandatory and inactive settings.
 */
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data;

    namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments
    {
    [System.AttributeUsage(System.AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class ObjectConfigurationArgumentsAttribute : EditorRequiredArgumentsAttribute
    {
        public ObjectConfigurationArgumentsAttribute(ObjectAttributesMode mode)
        {
            Mode = mode;
        }
        
        public ObjectAttributesMode Mode { get; set; }
        
        public bool IsMultiFragmentsRequired { get; set; }

    }
}
