/*
 * Puts keyboard focus on the variable name text box once the control has loaded, so typing starts
 * in that field.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.View
{
    /// <summary>
    /// Interaction logic for CreateVariableView.xaml
    /// </summary>
    public partial class CreateVariableView : UserControl
    {
        public CreateVariableView()
        {
            InitializeComponent();

            Loaded += CreateVariableView_Loaded;
        }

        void CreateVariableView_Loaded(object sender, RoutedEventArgs e)
        {
            VariableNameTextBox.Focus();
        }
    }
}
