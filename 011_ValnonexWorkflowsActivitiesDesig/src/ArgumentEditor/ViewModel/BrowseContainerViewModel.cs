/*
 * Turns a UI command carrying a RelatedObjectSelectionType into a call to the virtual
 * OnSelectObjectMode, which derived view models override to swap their content; the base
 * implementation does nothing.
 */
namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel
{
#region using

using System.Windows.Input;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.WPF.Controls.Commands;
#endregion


public class BrowseContainerViewModel : ViewModelBase
{
    private readonly ICommand _selectObjectModeCommand;

    public BrowseContainerViewModel()
    {
        _selectObjectModeCommand = new DelegateCommand(SelectObjectModeCommandExecute);
    }

    public ICommand SelectObjectModeCommand => _selectObjectModeCommand;

    private void SelectObjectModeCommandExecute(object arg)
    {
        // Arguments of any other type, including null, are silently ignored.
        if (arg is RelatedObjectSelectionType)
        {
            OnSelectObjectMode((RelatedObjectSelectionType) arg);
        }
    }

    protected virtual void OnSelectObjectMode(RelatedObjectSelectionType mode)
    {
    }
}
}
