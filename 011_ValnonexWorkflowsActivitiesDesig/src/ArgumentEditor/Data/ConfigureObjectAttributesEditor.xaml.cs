/*
 * Code-behind for a dialog that edits an ObjectAttributesViewModel held as its DataContext. A
 * button runs the view model's save command. When the grid first loads its data, the grid's groups
 * are expanded or collapsed depending on how many there are. A mouse press inside a row makes that
 * row current.
 */
using System.Windows;
using System.Windows.Input;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Data
{
	/// <summary>
	/// Interaktionslogik für ConfigureObjectAttributesEditor.xaml
	/// </summary>
	public partial class ConfigureObjectAttributesEditor : EditorWindow
	{
		/// <summary>
		/// Set after the first group expand or collapse pass, so later data loads keep the user's
		/// group state.
		/// </summary>
		private bool _groupCollapsingCompleted = false;

		public ConfigureObjectAttributesEditor()
		{
			this.InitializeComponent();
		}

		public ConfigureObjectAttributesEditor(ObjectAttributesViewModel viewModel)
		{
			this.InitializeComponent();
			this.ViewModel = viewModel;
		}

		/// <summary>
		/// Stored in and read from DataContext, so XAML bindings and this property share one
		/// object.
		/// </summary>
		public ObjectAttributesViewModel ViewModel
		{
			get { return (ObjectAttributesViewModel)this.DataContext; }
			set { this.DataContext = value; }
		}

		/// <summary>
		/// Execute runs only when CanExecute allows it, so a disabled save does nothing.
		/// </summary>
		private void ButtonClick(object sender, RoutedEventArgs e)
		{
			if (this.ViewModel.SaveCommand.CanExecute(null))
			{
				this.ViewModel.SaveCommand.Execute(null);
			}
		}

		/// <summary>
		/// With exactly one group it is expanded; with two or more, every group is collapsed. An
		/// empty grid returns without setting the flag, so a later load can still run the pass.
		/// </summary>
		private void OnDataLoaded(object sender, System.EventArgs e)
		{
			if (this._groupCollapsingCompleted || this.attributesGrid.Items == null || this.attributesGrid.Items.Groups == null)
			{
				return;
			}

			foreach (IGroup group in this.attributesGrid.Items.Groups)
			{
				if (this.attributesGrid.Items.Groups.Count == 1)
				{
					this.attributesGrid.ExpandGroup(group);
				}
				else
				{
					this.attributesGrid.CollapseGroup(group);
				}
			}

			this._groupCollapsingCompleted = true;
		}


		/// <summary>
		/// Pressing inside a row makes that row current even when the pressed element handles the
		/// click itself.
		/// </summary>
		private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			DependencyObject dependencyObject = sender as DependencyObject;
			GridViewRowItem item = dependencyObject.ParentOfType<GridViewRowItem>();
			if (item != null)
			{
				item.IsCurrent = true;
			}
		}
	}
}
