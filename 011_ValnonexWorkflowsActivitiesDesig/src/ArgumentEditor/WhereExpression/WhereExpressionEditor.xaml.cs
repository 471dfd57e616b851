/*
 * Editor window that makes the given view model its data context, gives it a callback for creating
 * variables, and loads its data once the window is loaded.
 */
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.WhereExpression;
using System.Windows;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.WhereExpression
{
	/// <summary>
	/// Interaction logic for WhereExpressionEditor.xaml
	/// </summary>
	public partial class WhereExpressionEditor : EditorWindow
	{
		public WhereExpressionEditor()
		{
			this.InitializeComponent();
		}

		public WhereExpressionEditor(WhereExpressionViewModel viewModel)
			: this()
		{
			this.ViewModel = viewModel;
			// The lambda reads ActivityModelItem when it is called, not when the editor is built.
			this.ViewModel.GetNewVariable = () => GetNewVariable(this.ViewModel.ActivityModelItem, string.Empty, string.Empty, this);

			this.Loaded += (e, a) =>
			{
				// Waiting for Loaded means loading runs after the window's elements exist.
				viewModel.LoadData();
			};
		}

		public WhereExpressionViewModel ViewModel
		{
			// The cast throws if the data context is of another type.
			get { return (WhereExpressionViewModel)this.DataContext; }
			set { this.DataContext = value; }
		}
	}
}
