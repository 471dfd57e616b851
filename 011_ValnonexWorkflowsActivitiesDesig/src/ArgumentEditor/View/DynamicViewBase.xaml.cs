/*
 * Code-behind for a WPF user control; its only constructor builds the element tree defined in
 * XAML, so all content lives in markup.
 */
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;
using System.Windows;
using System.Windows.Controls;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.View
{
	/// <summary>
	/// Interaktionslogik für DynamicViewBase.xaml
	/// </summary>
	public partial class DynamicViewBase : UserControl
	{
		public DynamicViewBase()
		{
			InitializeComponent();
		}
	}
}
