/*
 * A ContentControl subclass that adds no behaviour beyond a parameterless constructor.
 */
using System.Windows.Controls;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls
{
	public class BaseSchemaContentControl : ContentControl
	{
		public BaseSchemaContentControl()
		{
		}
	}
}
