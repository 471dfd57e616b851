/*
 * Wraps a parameterless action in a DelegateCommand. When the command parameter is a Telerik grid
 * row, that row is marked selected before the action runs.
 */
using Valnonex.WPF.Controls.Commands;
using System;
using Telerik.Windows.Controls.GridView;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    public class EditAttributeDelegateCommand : DelegateCommand
    {
        public EditAttributeDelegateCommand(Action execute, Func<object, bool> canExecute = null)
            : base(GetAction(execute), canExecute)
        {
        }

        private static Action<object> GetAction(Action action)
        {
            return new Action<object>(obj =>
            {
                // Any other parameter, including null, is ignored and the action still runs.
                var row = obj as GridViewRowItem;

                if (row != null) { row.IsSelected = true; }

                action();
            });
        }
    }
}
