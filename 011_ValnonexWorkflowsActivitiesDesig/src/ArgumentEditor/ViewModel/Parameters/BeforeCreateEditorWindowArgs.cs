/*
 * Carries the initial parameters state and a read-only override for an editor window about to be
 * created.
 */
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters
{
    public class BeforeCreateEditorWindowArgs
    {
        public ParametersState InitialState { get; set; }

        public bool OverridenIsReadOnly { get; set; }
    }
}
