using System;
using System.Collections.Generic;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.WPF.Controls.Lookups;

namespace Valnonex.Workflows.Activities.Design.ArgumentLookups
{
    /// <summary>
    /// Provides a list or rich searchable dialog for activated by the specified attribute.<br/>
    /// To provide/configure a list of properties for a specific context, <br/>
    /// apply this attribute to the activity property. Refer to derived classes.
    /// </summary>
    /// <seealso cref="AttributeUsageAttribute"/>
    [AttributeUsage(AttributeTargets.Property)]
    internal class LookupEditorAttribute : EditorRequiredArgumentsAttribute
    {

        /// <summary>
        /// Gets / sets the header text of the dialog
        /// </summary>
        public string ItemTitle { get; set; }

        /// <summary>
        /// Gets / sets the path to the display property of the item
        /// </summary>
        public string DisplayNamePath { get; set; }

        /// <summary>
        /// Gets / sets the path to the value property of the item
        /// </summary>
        public string ValuePath { get; set; }

        /// <summary>
        /// Provides an instance of <seealso cref="IItemsProvider"/>
        /// </summary>
        public IItemsProvider ItemsProvider { get; set; }

        /// <summary>
        /// Gets / sets the property search mode. <seealso cref="ItemSearchMode"/>
        /// </summary>
        public ItemSearchMode SearchMode { get; set; }

        /// <summary>
        /// Gets / sets the property search patterns. <seealso cref="ItemSearchPattern"/>
        /// </summary>
        public ItemSearchPattern SearchPattern { get; set; }

        /// <summary>
        /// Gets / sets a delegate to provide the "SelectedItem" of the dialog.
        /// It translates the values into an object as it is expected from "DisplayNamePath" and "ValuePath".
        /// It is called if the dialog is opened and no "SelectedItem" is set by the designer.
        /// </summary>
        public GetSelectedItemByValueDelegate GetSelectedItemFromValue { get; set; }

        /// <summary>
        /// Gets / sets a handler which is invoked at the begin of any property editor value change. 
        /// This occours if the expression is modified by the user and the focus is lost or the changes in the dialog or template are applied.
        /// </summary>
        public PropertyValueChangingDelegate PropertyValueChangingHandler { get; set; }

        /// <summary>
        /// Gets / sets a handler which is invoked at the end of any property editor value change.
        /// This occours if the expression is modified by the user and the
        /// focus is lost or the changes in the dialog or template are applied. 
        /// </summary>
        public PropertyValueChangedDelegate PropertyValueChangedHandler { get; set; }

        /// <summary>
        /// Defines an individual way to map / reflect the property values into columns, <seealso cref="ItemPickerDialog"/>
        /// </summary>
        public List<DialogColumnMapping> DialogColumnMappings { get; set; }

        /// <summary>
        /// Searching is off and matching is by prefix unless a derived attribute says otherwise.
        /// </summary>
        public LookupEditorAttribute()
        {
            SearchMode = ItemSearchMode.Disabled;
            SearchPattern = ItemSearchPattern.StartsWith;
        }

        /// <summary>
        /// Describes one dialog column: its header, the item property it shows and its width as a
        /// WPF grid length such as "1*".
        /// </summary>
        public sealed class DialogColumnMapping
        {
            public string Header { get; set; }

            public string ValuePath { get; set; }

            public string ColumnWidth { get; set; }
        }

        /// <summary>
        /// Translates a property value into the item selected in the dialog
        /// </summary>
        public delegate object GetSelectedItemByValueDelegate(object selectedValue);
    }
}
