/*
 * Code-behind for a DockPanel view whose only logic is loading its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls
{
	/// <summary>
	/// Interaktionslogik für BaseSchemaView.xaml
	/// </summary>
	public partial class BaseSchemaView : DockPanel
	{
		public BaseSchemaView()
		{
			this.InitializeComponent();
		}
	}
}
