using System.Windows.Controls;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls
{
    /// <summary>
    /// Hosts the object reference browse views (static, dynamic, variable, expression); each
    /// view model is shown through its data template.
    /// </summary>
    public class ObjectReferenceContainer : ContentControl
    {
    }
}
