/*
 * Code-behind for a dialog that edits the columns of a dynamic table. Both constructors build a
 * DynamicTableEditorViewModel and give it callbacks, so the view model can open the column dialog
 * and ask for confirmation through this window. Adding or editing a column opens a modal
 * DynamicColumnEditor. A double-click edit saves a clone of the column first and rolls back to it
 * if the dialog is cancelled. Columns are reordered by drag and drop: DataGrid_Drop records the
 * target row in _targetDynamicColumn while DoDragDrop is still running, and DataGrid_MouseMove
 * performs the move once DoDragDrop returns.
 */
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.ViewModel;
using Valnonex.Workflows.Activities.Design.Properties;
using Microsoft.Windows.Themes;
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using DragEventArgs = System.Windows.DragEventArgs;
using UserControl = System.Windows.Controls.UserControl;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.View
{
    public partial class DynamicTableEditor : EditorWindow
    {
        /// <summary>
        /// Carries the drop target from DataGrid_Drop back to DataGrid_MouseMove across the
        /// blocking DoDragDrop call. It is cleared after each completed move.
        /// </summary>
        private DynamicColumnViewModel _targetDynamicColumn;
        public DynamicTableEditorViewModel ViewModel
        {
            // The cast throws if DataContext holds another type. It yields null if DataContext was
            // never set.
            get => (DynamicTableEditorViewModel)DataContext;
            set => DataContext = value;
        }

        public DynamicTableEditor(ResourceDescriptor resourceDescriptor, ModelItem activityModelItem, string prefix)
        {
            InitializeComponent();
            ViewModel = new DynamicTableEditorViewModel(resourceDescriptor, activityModelItem, prefix)
            {
                AddColumnCommandResult = ExecuteAddColumn,
                EditColumnCommandResult = ExecuteEditColumn,
                ConfirmSchemaObjectChange = ConfirmSchemaObjectChange
            };
        }

        /// <summary>
        /// Wraps an existing table view model and can open in read-only mode. The first constructor
        /// passes no table, and the view model receives it in that case.
        /// </summary>
        public DynamicTableEditor(DynamicTableViewModel dynamicTableVmm, ResourceDescriptor resourceDescriptor, ModelItem activityModelItem, string prefix, bool isReadOnly = false)
        {
            InitializeComponent();
            ViewModel = new DynamicTableEditorViewModel(dynamicTableVmm, resourceDescriptor, activityModelItem, prefix, isReadOnly)
            {
                AddColumnCommandResult = ExecuteAddColumn,
                EditColumnCommandResult = ExecuteEditColumn,
                ConfirmSchemaObjectChange = ConfirmSchemaObjectChange
            };


        }

        private bool ExecuteEditColumn(DynamicColumnViewModel dynamicColumn)
        {
            var columnEditor = CreateColumnEditorWindow(dynamicColumn, ViewModel.ModelItem, ViewModel.IsReadOnly);
            columnEditor.Owner = Window.GetWindow(this);
            columnEditor.Title = Properties.Resources.ObjectAttributeBrowseTitle;

            // ShowDialog blocks until the column dialog closes. It returns a nullable bool, and
            // GetValueOrDefault treats null the same as a cancel.
            var result = columnEditor.ShowDialog();

            if (result.GetValueOrDefault())
            {
                columnEditor.ViewModel = null;
                return true;
            }
            else
            {
                columnEditor.ViewModel = null;
                return false;
            }
        }

        private bool ConfirmSchemaObjectChange()
        {
            // Any answer other than Yes counts as a refusal.
            var result = MessageBox.Show(Properties.Resources.DynamicTableDataDefinitionChangeConfirmation, string.Empty, MessageBoxButton.YesNo);
            return result == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Adding uses the same dialog as editing. When dynamicColumn is null,
        /// CreateColumnEditorWindow builds a fresh column.
        /// </summary>
        private bool ExecuteAddColumn(DynamicColumnViewModel dynamicColumn)
        {
            return ExecuteEditColumn(dynamicColumn);
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            // If the save command cannot run, nothing happens and the window stays open. Setting
            // DialogResult to true closes the dialog with a positive result.
            if (ViewModel.SaveCommand.CanExecute(null))
            {
                ViewModel.SaveCommand.Execute(null);
                DialogResult = true;
            }
        }

        private DynamicColumnEditor CreateColumnEditorWindow(DynamicColumnViewModel columnVm, ModelItem activityModelItem, bool isReadOnly)
        {
            // When no data definition is selected, the descriptor gets Guid.Empty as its id and a
            // null name.
            SchemaObjectDescriptor schemaObjectDescriptor = new SchemaObjectDescriptor(ViewModel.DataDefinition?.Id ?? Guid.Empty, ViewModel.SchemaObjectType, ViewModel.DataDefinition?.Name);
            ObjectAttributeEditorArgumentsAttribute objectAttributeEditorArgumentsAttribute = new ObjectAttributeEditorArgumentsAttribute(schemaObjectDescriptor);
            if (columnVm == null)
            {
                var old100FlagForWidth = ViewModel.DynamicTableViewModel.IsWidth100;
                // The new column's first argument is the current column count, so with three
                // existing columns it gets 3. It takes the table's IsWidth100 flag and the first
                // font size. The column is not added to DynamicColumns here.
                var newColumn = new DynamicColumn(ViewModel.DynamicTableViewModel.DynamicColumns.Count, 100, old100FlagForWidth, FontSizeDataProvider.FontSizes[0].Model);

                columnVm = new DynamicColumnViewModel(ViewModel.DynamicTableViewModel, newColumn);
            }
            // The request works on a collection, so the single column is wrapped in a one-element
            // array.
            var modelItemArgumentContentRequest = new ModelItemArgumentContentRequest<ObjectAttributeEditorArgumentsAttribute, DynamicColumnViewModel>(new DynamicColumnViewModel[] { columnVm }, objectAttributeEditorArgumentsAttribute, false, activityModelItem, false);
            DynamicColumnEditorViewModel dynamicColumnEditorViewModel = new DynamicColumnEditorViewModel(
                modelItemArgumentContentRequest,
                new PropertyNameContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference>(new RelatedObjectEditorArgumentsAttribute(objectAttributeEditorArgumentsAttribute.BaseCI, null, false, true, true, false, false, null, true, true, null, true), false, ViewModel.ModelItem, null, null, isReadOnly), columnVm, isReadOnly)
            {
                // Seeds the editor with the column's current expression so an edit starts from the
                // existing value.
                CurrentExpression = columnVm.Expression
            };
            return new DynamicColumnEditor(dynamicColumnEditorViewModel);
        }

        private void DataGrid_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (ViewModel.IsReadOnly)
                {
                    return;
                }

                var items = ViewModel.DynamicTableViewModel.DynamicColumns;

                // A drag starts only when the left button is held over a selected row and the
                // pointer's source element is a selected DataGridHeaderBorder.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    var row = FindVisualParent<DataGridRow>(e.OriginalSource as FrameworkElement);

                    if (row != null && row.IsSelected)
                    {
                        var header = e.OriginalSource as DataGridHeaderBorder;
                        if (header != null && header.IsSelected)
                        {
                            var data = (DynamicColumnViewModel)row.Item;
                            // DoDragDrop blocks until the drop ends. During that time
                            // DataGrid_Drop may set _targetDynamicColumn and return Move as the
                            // result.
                            var dragData = DragDrop.DoDragDrop(row, data, DragDropEffects.Move);
                            if (dragData == DragDropEffects.Move && _targetDynamicColumn != null)
                            {
                                int indexDraggedDyntableItem = items.IndexOf(data);
                                int indexTargetDyntableItem = items.IndexOf(_targetDynamicColumn);
                                if (indexDraggedDyntableItem != indexTargetDyntableItem)
                                {
                                    // ObservableCollection.Move shifts the items in between. For
                                    // example, with A, B, C, dragging A (index 0) onto C (index 2)
                                    // gives B, C, A. UpdateColumnIndexes then renumbers the
                                    // columns to match.
                                    items.Move(indexDraggedDyntableItem, indexTargetDyntableItem);   
                                    ViewModel.DynamicTableViewModel.UpdateColumnIndexes(true);
                                }
                                // Clearing the field stops a stale target from being reused by a
                                // later drag that ends elsewhere.
                                _targetDynamicColumn = null;
                            }
                        }
                    }
                }
            }
            catch{}
        }

        private void DataGrid_CheckDropTarget(object sender, DragEventArgs e)
        {
            if (ViewModel.IsReadOnly)
            {
                return;
            }

            var df = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);
            // Effects are forced to None only when the pointer is not over a row holding a column.
            // Over a column row, the effects offered by the drag source are left unchanged.
            if ((df == null) || !(df.Item is DynamicColumnViewModel))
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void DataGrid_Drop(object sender, DragEventArgs e)
        {
            if (ViewModel.IsReadOnly)
            {
                return;
            }


            // The result defaults to None and becomes Move only when the drop lands on a row
            // holding a column. This is the value DoDragDrop returns to DataGrid_MouseMove.
            e.Effects = DragDropEffects.None;
            e.Handled = true;

            var df = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);

            if (df != null)
            {
                _targetDynamicColumn = df.Item as DynamicColumnViewModel;
                if (_targetDynamicColumn != null)
                {
                    e.Effects = DragDropEffects.Move;
                }
            }
        }

        /// <summary>
        /// The search includes the element itself and returns null for null input. It also stops
        /// with null as soon as a parent is not a UIElement, even if a matching ancestor lies
        /// further up.
        /// </summary>
        private static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            var parent = element;
            while (parent != null)
            {
                if (parent is T corrent)
                {
                    return corrent;
                }
                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }

        private void grdDynamicTableColumns_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel.DynamicTableViewModel.SelectedCurrentColumn != null)
            {
                // The clone is taken first because the column dialog edits the live column view
                // model. Without it, a cancelled dialog would leave partial changes in place.
                DynamicColumn oldColumnForRollBack = ViewModel.DynamicTableViewModel.SelectedCurrentColumn.Model.Clone() as DynamicColumn;

                bool dialogResult = ExecuteEditColumn(ViewModel.DynamicTableViewModel.SelectedCurrentColumn);
                if (!dialogResult)
                {
                    ViewModel.DynamicTableViewModel.RollbackColumnChanges(oldColumnForRollBack);
                }

            }
        }

        private void RadMaskedTextBox_ValueChanging(object sender, RoutedEventArgs e)
        {
            var maskedText = sender as RadMaskedTextInput;
            if (maskedText != null)
            {
                var newValue = maskedText.Value;
                // Setting Handled to true rejects the new value. Whether a value is valid depends
                // on the table's IsWidth100 mode. A sender that is not a RadMaskedTextInput is
                // ignored.
                e.Handled = !DynamicColumnViewModel.IsWidthFormatValid(ViewModel.DynamicTableViewModel.IsWidth100, newValue);
            }
        }
    }
}
