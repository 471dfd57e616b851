// Stand-in for the platform's WPF controls (Valnonex.WPF.Controls).
using System.Activities.Presentation.PropertyEditing;
namespace Valnonex.WPF.Controls
{
    /// <summary>Base of the platform's dialog property value editors.</summary>
    public class ValueEditorBase : DialogPropertyValueEditor
    {
        /// <summary>Set by the designer host when the workflow is opened read-only.</summary>
        public bool IsReadOnly { get; set; }
    }
}
