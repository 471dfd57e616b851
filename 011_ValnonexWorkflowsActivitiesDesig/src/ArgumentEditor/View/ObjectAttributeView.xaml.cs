/*
 * WPF user control whose constructor only loads its XAML markup, where its content is defined.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.View
{
	/// <summary>
	/// Interaktionslogik für ObjectAttributeView.xaml
	/// </summary>
	public partial class ObjectAttributeView : UserControl
	{
		public ObjectAttributeView()
		{
			InitializeComponent();
		}
	}
}
