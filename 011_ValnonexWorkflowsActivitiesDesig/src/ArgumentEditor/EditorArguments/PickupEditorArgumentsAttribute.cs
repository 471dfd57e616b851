/*
 * Configures a pickup editor for a property: the value type, pickup class name and filter, the
 * columns for value and display text, single or multiple selection, the input kinds allowed, and
 * handlers for a value changing and having changed.
 */
using System;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class PickupEditorArgumentsAttribute : EditorRequiredArgumentsAttribute
    {
        public PickupEditorArgumentsAttribute()
        {
            // Defaults allow static, variable and expression input with single selection, read
            // values from the Value column and labels from the DisplayString column, and type
            // values as int; setters or named arguments replace them.
            AllowStatic = true;
            AllowVariable = true;
            AllowExpression = true;
            MultiSelect = false;
            ValueColumnName = "Value";
            DisplayStringColumnName = "DisplayString";
            ValueType = typeof (int);
           
        }

        public Type ValueType { get; set; }

        public string PickupClassName { get; set; }

        public bool MultiSelect { get; set; }

        public bool AllowStatic { get; set; }

        public bool AllowVariable { get; set; }

        public bool AllowExpression { get; set; }

        public string Filter { get; set; }
        
        public string ValueColumnName { get; set; }
        
        public string DisplayStringColumnName { get; set; }

        public PropertyValueChangingDelegate PropertyValueChangingHandler { get; set; }

        public PropertyValueChangedDelegate PropertyValueChangedHandler { get; set; }
    }
}
