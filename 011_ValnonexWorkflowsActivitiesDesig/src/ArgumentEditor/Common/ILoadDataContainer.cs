using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Common
{
    /// <summary>
    /// A view model whose data is loaded when its dialog opens; the visitor form collects the
    /// load-time validation messages instead of showing them.
    /// </summary>
    public interface ILoadDataContainer
    {
        void LoadData();

        void LoadData(ErrorMessageVisitor errorMessageVisitor);
    }
}
