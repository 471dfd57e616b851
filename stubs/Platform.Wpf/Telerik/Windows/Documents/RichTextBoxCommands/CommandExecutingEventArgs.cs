// Stand-in for the Telerik UI for WPF library.
using System.ComponentModel;
using System.Windows.Input;
namespace Telerik.Windows.Documents.RichTextBoxCommands
{
    public class CommandExecutingEventArgs : CancelEventArgs
    {
        public CommandExecutingEventArgs(ICommand command, object parameter)
        {
            Command = command;
            CommandParameter = parameter;
        }

        public ICommand Command { get; }
        public object CommandParameter { get; }
    }
}
