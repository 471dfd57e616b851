/*
 * Code-behind for a workflow activity designer whose constructor only builds its XAML-declared
 * layout through InitializeComponent, adding no other logic.
 */
using System.Activities.Presentation;
using Valnonex.Workflows.Activities.Design.Properties;

namespace Valnonex.Workflows.Activities.Design.ActivityEditors
{
    /// <summary>
    /// Interaction logic for ErrorHandlerEditor.xaml
    /// </summary>
    public partial class ErrorHandlerEditor : ActivityDesigner
    {
        public ErrorHandlerEditor()
        {
            this.InitializeComponent();
        }
    }
}
