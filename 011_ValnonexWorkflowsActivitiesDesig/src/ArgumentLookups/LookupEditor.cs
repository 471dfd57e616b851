/*
 * Property grid editor that shows a Lookup control for a workflow activity property and configures
 * it from that property's LookupEditorAttribute. The parameterless constructor builds an inline
 * template whose Lookup binds two-way to the property value and calls EditorLoaded when it loads.
 * EditorLoaded finds the owning activity's ModelItem and reads the attribute. It copies the
 * attribute's settings onto the Lookup and routes the Lookup's value-change events to the
 * attribute's handlers.
 */
using System;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Valnonex.WPF.Controls.Lookups;

namespace Valnonex.Workflows.Activities.Design.ArgumentLookups
{
    internal class LookupEditor : PropertyValueEditor
    {
        #region Private members

        /// <summary>
        /// These four fields are overwritten each time any Lookup built from this editor's template
        /// loads.
        /// </summary>
        private ModelItem _modelItem;
        private PropertyValue _propertyValue;
        private Lookup _lookup;
        private LookupEditorAttribute _editorAttribute;

        #endregion Private members

        #region Constructors

        public LookupEditor(DataTemplate inlineEditorTemplate)
            : base(inlineEditorTemplate)
        {
        }

        public LookupEditor()
        {
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Lookup));
            factory.AddHandler(Lookup.LoadedEvent, new RoutedEventHandler(EditorLoaded));

            Binding binding = new Binding("Value");
            binding.Mode = BindingMode.TwoWay;
            factory.SetValue(Lookup.SelectedValueProperty, binding);

            InlineEditorTemplate = new DataTemplate { VisualTree = factory };
        }
        #endregion Constructors

        #region Private Methods

        private void EditorLoaded(object sender, EventArgs args)
        {
            // The Lookup's DataContext is assumed to be a PropertyValue, and the cast throws for
            // anything else.
            _lookup = (Lookup)sender;
            _propertyValue = (PropertyValue)_lookup.DataContext;

            ModelPropertyEntryToOwnerActivityConverter toActivityConverter = new ModelPropertyEntryToOwnerActivityConverter();
            _modelItem = (ModelItem)toActivityConverter.Convert(_propertyValue.ParentProperty, typeof(ModelItem), false, null);

            // If there is no owning activity, no model property or no attribute, the Lookup stays
            // unconfigured and no handlers are attached.
            if (_modelItem == null)
                return;

            ModelProperty modelProperty = _modelItem.Properties[_propertyValue.ParentProperty.PropertyName];

            if (modelProperty == null)
                return;

            _editorAttribute = modelProperty.Attributes.OfType<LookupEditorAttribute>().FirstOrDefault();

            if (_editorAttribute == null)
                return;

            // The lambdas below capture these locals, so each Lookup's handlers keep the values
            // from its own load even after another Lookup overwrites the fields.
            ModelItem modelItem = _modelItem;
            PropertyValue propertyValue = _propertyValue;
            LookupEditorAttribute editorAttribute = _editorAttribute;

            _lookup.SetValue(Lookup.SearchModeProperty, _editorAttribute.SearchMode);
            _lookup.SetValue(Lookup.SearchPatternProperty, _editorAttribute.SearchPattern);
            _lookup.SetValue(Lookup.ItemsProviderProperty, _editorAttribute.ItemsProvider);
            _lookup.SetValue(Lookup.DisplayMemberProperty, _editorAttribute.DisplayNamePath);
            _lookup.SetValue(Lookup.ValuePathProperty, _editorAttribute.ValuePath);
            _lookup.SetValue(Lookup.ElementTitleProperty, _editorAttribute.ItemTitle);
            _lookup.SetValue(Lookup.IsMandatoryProperty, _editorAttribute.IsMandatory);

            // Given a dialog window, this tries to make the designer view its owner through the
            // WindowHelperService from the model item's editing context. If that service is
            // missing, nothing happens.
            _lookup.SetOwnerAction = (window =>
            {
                var context = new WorkflowModelManager().GetEditingContext(modelItem);
                var designerView = context.Services.GetService<System.Activities.Presentation.View.DesignerView>();

                var windowHelperService = context.Services.GetService<System.Activities.Presentation.Hosting.WindowHelperService>();

                if (windowHelperService != null)
                {
                    windowHelperService.TrySetWindowOwner(designerView, window);
                }
            });

            // Grid columns for the search dialog are built only when the attribute has mappings.
            // Otherwise CustomSearchViewBase is left untouched.
            if (_editorAttribute.DialogColumnMappings != null && _editorAttribute.DialogColumnMappings.Count > 0)
            {
                System.Windows.Controls.GridView gridView = new System.Windows.Controls.GridView();
                gridView.SetValue(GridViewColumnResize.EnabledProperty, true);

                foreach (var columnMapping in _editorAttribute.DialogColumnMappings)
                {
                    System.Windows.Controls.GridViewColumn gridViewColumn = new System.Windows.Controls.GridViewColumn
                    {
                        Header = columnMapping.Header,
                        DisplayMemberBinding = new Binding(columnMapping.ValuePath)
                    };

                    // A blank width leaves the column's GridViewColumnResize width unset.
                    if (!string.IsNullOrWhiteSpace(columnMapping.ColumnWidth))
                        gridViewColumn.SetValue(GridViewColumnResize.WidthProperty, columnMapping.ColumnWidth);

                    gridView.Columns.Add(gridViewColumn);
                }

                _lookup.CustomSearchViewBase = gridView;
            }

            // The selected item is resolved only when both the value and the delegate exist, so an
            // empty property gets no selection here.
            if (_propertyValue.Value != null && _editorAttribute.GetSelectedItemFromValue != null)
            {
                _lookup.SelectedItem = _editorAttribute.GetSelectedItemFromValue(_propertyValue.Value);
            }

            // Each handler first restores the fields from this load's captured values, because the
            // handler methods read the fields, not parameters.
            _lookup.SelectedValueChanging += (s, e) => { RestoreState(propertyValue, modelItem, editorAttribute); Editor_SelectedValueChanging(s, e); };
            _lookup.SelectedValueChanged += (s, e) => { RestoreState(propertyValue, modelItem, editorAttribute); Editor_SelectedValueChanged(s, e); };

            // Reports the current value to the changed handler once at load, with a null old value
            // and selectionChanged false.
            OnSelectedValueChanged(null, _propertyValue.Value, false);
        }

        /// <summary>
        /// Puts one load's captured property value, model item and attribute back into the fields
        /// before a handler runs.
        /// </summary>
        private void RestoreState(PropertyValue propertyValue, ModelItem modelItem, LookupEditorAttribute editorAttribute)
        {
            _propertyValue = propertyValue;
            _modelItem = modelItem;
            _editorAttribute = editorAttribute;
        }

        #endregion Private Methods

        #region Event handling

        private void Editor_SelectedValueChanging(object sender, Lookup.SelectedValueChangingEventArgs e)
        {
            // Without a changing handler the change always goes ahead. Otherwise, a false return
            // from the handler cancels it.
            if (_editorAttribute.PropertyValueChangingHandler != null)
                e.Cancel = !_editorAttribute.PropertyValueChangingHandler(_propertyValue.ParentProperty.PropertyName, _modelItem, e.NewValue, e.OldValue);
        }

        private void Editor_SelectedValueChanged(object sender, Lookup.SelectedValueChangedEventArgs e)
        {
            OnSelectedValueChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// selectionChanged is true for real selection changes, while EditorLoaded passes false for
        /// its initial report.
        /// </summary>
        private void OnSelectedValueChanged(object oldValue, object newValue, bool selectionChanged = true)
        {
            if (_editorAttribute.PropertyValueChangedHandler != null)
                _editorAttribute.PropertyValueChangedHandler(_propertyValue.ParentProperty.PropertyName, _modelItem, newValue, oldValue, selectionChanged);
        }

        #endregion Event handling
    }
}
