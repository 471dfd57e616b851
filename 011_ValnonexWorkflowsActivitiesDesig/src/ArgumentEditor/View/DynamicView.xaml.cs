/*
 * Code-behind for a WPF user control whose layout and bindings come entirely from its XAML; the
 * constructor only loads that markup.
 */
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;
using Valnonex.WPF.Controls.Asql;
using System.Windows;
using System.Windows.Controls;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.View
{
	/// <summary>
	/// Interaktionslogik für DynamicView.xaml
	/// </summary>
	public partial class DynamicView : UserControl
	{
		public DynamicView()
		{
			InitializeComponent();
		}
	}
}
