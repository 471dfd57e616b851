/*
 * Forwards each text change of the named Expression control to the ExpressionPickupViewModel held
 * in the view's DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowsePickup;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.View
{
    /// <summary>
    /// Interaction logic for PickupExpressionView.xaml
    /// </summary>
    public partial class PickupExpressionView : UserControl
    {
        public PickupExpressionView()
        {
            InitializeComponent();
            // Subscribes once, right after InitializeComponent creates Expression; DataContext is
            // read on each change, so a view model set or replaced later still receives the text.
            Expression.SubscribeTextChanged(value =>
                                            {
                                                    var vm = DataContext as ExpressionPickupViewModel; 
                                                    // A null DataContext, or one of another type, drops
                                                    // the change.
                                                    if (vm == null)
                                                        return;
                                                    vm.RefreshExpressionContent(value);
                                                });
        }
    }
}
