/*
 * Code-behind that connects a MultiFragmentAttributeViewModel to modal dialogs. Whenever the
 * DataContext changes, the view model's edit, add and remove callbacks are pointed at this
 * control's methods. Each callback opens its dialog owned by the window containing this control.
 * It returns true only when the dialog result is true.
 */
using System.Windows;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Data
{
	/// <summary>
	/// Interaction logic for MultiFragmentBox.xaml
	/// </summary>
	public partial class MultiFragmentBox
	{
		public MultiFragmentBox()
		{
			this.InitializeComponent();

			// The callbacks are reassigned on every DataContext change, so a newly assigned view
			// model is wired as well.
			this.DataContextChanged += OnDataContextChanged;
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// A DataContext of any other type leaves the callbacks unset.
			if (this.ViewModel != null)
			{
				this.ViewModel.EditAction = this.Edit;
				this.ViewModel.AddAction = this.Add;
				this.ViewModel.RemoveAction = this.Remove;
			}
		}

		public MultiFragmentAttributeViewModel ViewModel
		{
			get { return this.DataContext as MultiFragmentAttributeViewModel; }
			set { this.DataContext = value; }
		}


		private bool Edit(ObjectAttributesViewModel objectAttributesViewModel)
		{
			var window = new ConfigureObjectAttributesEditor(objectAttributesViewModel);
			window.Owner = Window.GetWindow(this);
			// GetValueOrDefault maps a null dialog result to false.
			var isOk = window.ShowDialog().GetValueOrDefault();

			return isOk;
		}

		private bool Add(ObjectAttributesViewModel objectAttributesViewModel)
		{
			var window = new ConfigureObjectAttributesEditor(objectAttributesViewModel);
			window.Owner = Window.GetWindow(this);
			var isOk = window.ShowDialog().GetValueOrDefault();

			return isOk;
		}

		/// <summary>
		/// Opens a RemoveObjectsEditor for the given view model and reports whether it closed with
		/// a true result.
		/// </summary>
		private bool Remove(RemoveObjectsViewModel removeFragmentsViewModel)
		{
			var removeFragmentsEditor = new RemoveObjectsEditor(removeFragmentsViewModel);
			removeFragmentsEditor.Owner = Window.GetWindow(this);
			var isOk = removeFragmentsEditor.ShowDialog().GetValueOrDefault();

			return isOk;
		}
	}
}
