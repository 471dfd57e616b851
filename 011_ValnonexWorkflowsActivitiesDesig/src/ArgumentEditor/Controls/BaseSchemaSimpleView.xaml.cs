using System.Windows.Controls;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls
{
	/// <summary>
	/// Interaction logic for BaseSchemaSimpleView.xaml
	/// </summary>
	public partial class BaseSchemaSimpleView : DockPanel
	{
		/// <summary>
		/// Code-behind only loads the XAML layout.
		/// </summary>
		public BaseSchemaSimpleView()
		{
			this.InitializeComponent();
		}
	}
}
