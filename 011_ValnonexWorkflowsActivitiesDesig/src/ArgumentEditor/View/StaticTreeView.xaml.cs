/*
 * WPF user control that loads its XAML and offers a private, typed view of its data context.
 */
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.WhereExpression;
using System.Windows;
using System.Windows.Controls;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.View
{
	/// <summary>
	/// Interaction logic for StaticTreeView.xaml
	/// </summary>
	public partial class StaticTreeView : UserControl
	{
		public StaticTreeView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Returns the data context as a StaticTreeBrowseObjectViewModel, or null when it is unset
		/// or of another type.
		/// </summary>
		private StaticTreeBrowseObjectViewModel ViewModel
		{
			get
			{
				if (this.DataContext is StaticTreeBrowseObjectViewModel)
				{
					return (StaticTreeBrowseObjectViewModel)this.DataContext;
				}
				;
				return null;
			}
		}
	}
}
