/*
 * Code-behind for an expression editor whose DataContext is an ExpressionBrowseObjectViewModel.
 * Text typed into the ExpressionTextBox is pushed into the view model's ExpressionString. On first
 * load the view gives the view model its ClearExpression method. When called, that method drops
 * the current ExpressionTextBox and inserts a freshly bound one in the grid's first column.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.View
{
    /// <summary>
    /// Interaction logic for DinamicExpressionView.xaml
    /// </summary>
    public partial class DinamicExpressionView
    {
        public ExpressionBrowseObjectViewModel ViewModel
        {
            // This is a direct cast, so a DataContext of another type throws here and a null
            // DataContext gives null.
            get { return (ExpressionBrowseObjectViewModel)DataContext; }
        }

        public DinamicExpressionView()
        {
            InitializeComponent();
            Loaded += ViewLoaded;

            // The lambda reads ViewModel on every text change, so it follows any later change of
            // DataContext.
            ExpressionTextBoxExtension.SubscribeTextChanged(ExpressionBox, value => ViewModel.ExpressionString = value);
        }

        private void ViewLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // The handler is unhooked so the delegate is assigned only once, even if the control
            // loads again.
            Loaded -= ViewLoaded;
            ViewModel.ClearExpression = ClearExpression;
        }


        private void ClearExpression()
        {
            // release references
            ExpressionBox.Expression = null;

            // Only the first ExpressionTextBox found is removed, and the break ends the loop
            // before the shifted indices can matter.
            for (int i = 0; i < ExpressionGrid.Children.Count; i++)
            {
                if (ExpressionGrid.Children[i] is ExpressionTextBox)
                {
                    ExpressionGrid.Children.Remove(ExpressionGrid.Children[i]);
                    break;
                }
            }

            // Re-setting expression editor <- need to be done
            // because of some problem is exist in activity designer
            var expressionTextBox = new ExpressionTextBox();

            // subscibe for value changed
            ExpressionTextBoxExtension.SubscribeTextChanged(expressionTextBox, value => ViewModel.ExpressionString = value);

            expressionTextBox.VerticalAlignment = VerticalAlignment.Center;

            expressionTextBox.SetBinding(
                ExpressionTextBox.ExpressionTypeProperty, new Binding("ExpressionType"));

            expressionTextBox.SetBinding(
                ExpressionTextBox.OwnerActivityProperty, new Binding("ActivityModelItem"));

            //updates the expression
            Binding expressionBinding = new Binding("Expression");
            expressionBinding.Mode = BindingMode.TwoWay;
            expressionBinding.Converter = new ArgumentToExpressionConverter();

            //this is to make sure that we are not converting a OutArgument to an Expression
            expressionBinding.ConverterParameter = ArgumentDirection.In;

            expressionTextBox.SetBinding(
                ExpressionTextBox.ExpressionProperty,
                expressionBinding);

            expressionTextBox.SetValue(Grid.ColumnProperty, 0);
            // The new box goes in at index 0 and in column 0, taking the place of the removed box.
            ExpressionGrid.Children.Insert(0, expressionTextBox);
        }

    }
}
