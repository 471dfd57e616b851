/*
 * Holds editable text for a view, takes its read-only flag at construction and raises a change
 * notification each time Value is assigned.
 */
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using System.Diagnostics.CodeAnalysis;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Text
{
    public class TextEditorViewModel : ViewModelBase
    {
        private string _value;

        public TextEditorViewModel(bool isReadOnly = false)
        {
            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Inverse of IsReadOnly, so an editor built with isReadOnly true reports false here.
        /// </summary>
        public bool IsEnabled => !IsReadOnly;

        public string Value
        {
            get { return _value; }
            set
            {
                // There is no equality check, so assigning the same string still raises the
                // notification.
                _value = value;
                RaisePropertyChanged("Value");
            }
        }

        public string PropertyDisplayName { get; set; }
    }
}
