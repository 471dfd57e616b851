/*
 * Holds a typed ASQL expression for the expression mode of a browse dialog. SelectedValue raises
 * both a property change and SelectedValueChanged, but only when the text actually differs. Save
 * is enabled through OnSaveCanExecute, which also runs the validator supplied by the owner.
 */
using System;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject
{
    /// <summary>
    /// Lets the user type an ASQL expression instead of browsing the schema. Each change is
    /// announced; the owner's validator decides whether the text can be saved.
    /// </summary>
    public class TextBrowseObjectViewModel : ArgumentContentViewModel<RelatedObjectEditorArgumentsAttribute, ObjectReference>
    {
        private readonly Func<string, bool> _validate;
        private string _selectedValue;

        public TextBrowseObjectViewModel(ArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference> argumentContentRequest, Func<string, bool> validate)
            : base(argumentContentRequest)
        {
            _validate = validate;
        }

        public event Action<string> SelectedValueChanged;

        public string SelectedValue
        {
            get => _selectedValue;
            set
            {
                // Assigning the same text raises no notification, so re-setting an unchanged value
                // does not clear the owner's reference.
                if (_selectedValue == value)
                    return;
                _selectedValue = value;
                RaisePropertyChanged(() => SelectedValue);
                SelectedValueChanged?.Invoke(value);
            }
        }

        protected override bool OnSaveCanExecute(object obj)
        {
            // The validator runs on every can-execute query. A null validator accepts any
            // non-blank text. With ObjectAttributeBrowseObjectViewModel.ValidateEnteredExpression,
            // each query also rebuilds the owner's reference.
            return !IsReadOnly && !string.IsNullOrWhiteSpace(SelectedValue) && (_validate == null || _validate(SelectedValue));
        }
    }
}
