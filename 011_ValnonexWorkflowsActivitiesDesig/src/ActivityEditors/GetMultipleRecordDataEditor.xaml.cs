/*
 * Designer surface for a workflow activity; the constructor calls InitializeComponent to build the
 * visual tree declared in the paired XAML, and nothing more.
 */
using System.Activities.Presentation;
using System.Windows;
using Valnonex.Workflows.Activities.Design.Properties;

namespace Valnonex.Workflows.Activities.Design.ActivityEditors
{
    /// <summary>
    /// Interaction logic for GetMultipleRecordDataEditor.xaml
    /// </summary>
    public partial class GetMultipleRecordDataEditor : ActivityDesigner
    {
        public GetMultipleRecordDataEditor()
        {
            this.InitializeComponent();
        }
    }
}
