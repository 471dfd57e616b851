/*
 * A user control that shows an UpdateRemoveConfigurationViewModel by keeping it as its
 * DataContext.
 */
using System.Windows.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Data
{
    /// <summary>
    /// Interaktionslogik für UpdateRemoveConfigurationEditor.xaml
    /// </summary>
    public partial class UpdateRemoveConfigurationEditor : UserControl
    {
        public UpdateRemoveConfigurationEditor()
        {
            InitializeComponent();
        }

		public UpdateRemoveConfigurationEditor(UpdateRemoveConfigurationViewModel viewModel)
            : this()
        {
            ViewModel = viewModel;
        }

        public UpdateRemoveConfigurationViewModel ViewModel
        {
            get { return (UpdateRemoveConfigurationViewModel)this.DataContext; }
            // The getter casts DataContext back to the view model, giving null until one is set.
            set { this.DataContext = value; }
        }
    }
}
