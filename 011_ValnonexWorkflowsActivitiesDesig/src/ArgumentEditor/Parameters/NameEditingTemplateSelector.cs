/*
 * Picks the editing template for a parameter's name cell in a data grid. It walks from the cell up
 * the visual tree to the hosting ParametersEditor window and takes one of two templates from that
 * window's resources: the list template when the parameter's owner offers a non-empty set of
 * names, and the text template otherwise. If any link in that chain is missing, it returns null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Parameters
{
    public class NameEditingTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(container is ContentPresenter contentPresenter))
            {
                return null;
            }

            var dataGridCell = contentPresenter.Parent as DataGridCell;

            if (dataGridCell == null)
            {
                return null;
            }

            if (!(dataGridCell.DataContext is Parameter parameter))
            {
                return null;
            }

            var parametersEditor = GetParentWindow(dataGridCell) as ParametersEditor;
            if (parametersEditor == null)
            {
                return null;
            }

            var parameterNames = parameter.OwnerViewModel.ParameterNames;
            if (parameterNames != null && parameterNames.Count > 0)
            {
                return (DataTemplate) parametersEditor.Resources["ParameterNameListEditingCellDataTemplate"];
            }

            return (DataTemplate) parametersEditor.Resources["ParameterNameTextEditingCellDataTemplate"];
        }

        private static Window GetParentWindow(DependencyObject child)
        {
            // Climbs one visual parent per call until it reaches a Window. Reaching the root
            // without finding one yields null.
            var parent = VisualTreeHelper.GetParent(child);
            if (parent == null) return null;

            if (parent is Window parentWindow) return parentWindow;

            return GetParentWindow(parent);
        }
    }
}
