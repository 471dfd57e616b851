// Stand-in for the Telerik UI for WPF library.
using System;
using System.Windows.Input;
namespace Telerik.Windows.Documents.RichTextBoxCommands
{
    public abstract class RichTextBoxCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public object LastParameter { get; private set; }

        public bool CanExecute(object parameter) => true;

        /// <summary>
        /// Only records the parameter; Telerik's command runs it.
        /// </summary>
        public void Execute(object parameter = null)
        {
            LastParameter = parameter;
        }

        void ICommand.Execute(object parameter) => Execute(parameter);
    }
}
