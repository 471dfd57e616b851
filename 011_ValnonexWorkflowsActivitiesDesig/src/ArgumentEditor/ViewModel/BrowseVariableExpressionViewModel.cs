/*
 * Lets the designer choose a value for a typed workflow argument, either as a variable name or as
 * Visual Basic expression text. PrepareViewModel turns the current Value into an In argument of
 * ValueType whose expression is a VisualBasicValue, then wraps that argument in a variables
 * browser view model. ShowDialog shows the browser in a BrowseVariables window and writes back
 * either the selected variable's Name or the expression text, setting IsExpression for the latter.
 * LoadData and OnValidate rebuild or reuse the same private view model. IsValid reads and writes
 * through that view model and reports true while none exists.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using Microsoft.VisualBasic.Activities;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseObjects;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.WPF.Controls.Commands;
using System.Windows.Input;
using Valnonex.Workflows.Activities.Design.Utility;
using Valnonex.Workflows.Activities.Design.Validation;
using Valnonex.Workflows.Activities.Design.Properties;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel
{
    public sealed class BrowseVariableExpressionViewModel : ContentViewModel
    { 
        private readonly ICommand _showDialogCommand;
        /// <summary>
        /// Only wires the command; Value, ValueType and ModelItem stay null.
        /// </summary>
        public BrowseVariableExpressionViewModel()
        {
            _showDialogCommand = new DelegateCommand(obj => ShowDialog());
        }

        /// <summary>
        /// valueType is required because it drives Argument.Create and the generic VisualBasicValue
        /// type in PrepareViewModel.
        /// </summary>
        public BrowseVariableExpressionViewModel(ModelItem modelItem, Type valueType, object value, bool isExpression = false, bool isReadOnly = false) : this()
        {
            if (modelItem == null) throw new ArgumentNullException("modelItem");
            if (valueType == null) throw new ArgumentNullException("valueType");
            ModelItem = modelItem;
            Value = value;
            ValueType = valueType;
            IsExpression = isExpression;
            IsReadOnly = isReadOnly;
        }


        public ICommand ShowDialogCommand
        {
            get { return _showDialogCommand; }
        }

        /// <summary>
        /// Holds either a variable name or expression text; the setter compares object references,
        /// so an equal string in a different instance still raises the notification.
        /// </summary>
        private object _value;
        public object Value
        {
            get { return _value; }
            set
            {
                if (_value == value) return;

                _value = value;
                RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Only ShowDialog's expression branch sets this to true; choosing a variable never resets
        /// it to false.
        /// </summary>
        private bool _isExpression;
        public bool IsExpression
        {
            get { return _isExpression; }
            set
            {
                if (_isExpression == value) return;

                _isExpression = value;
                RaisePropertyChanged("IsExpression");
            }
        }

        private Type _valueType;
        public Type ValueType
        {
            get { return _valueType; }
            set
            {
                if (_valueType == value) return;

                _valueType = value;
                RaisePropertyChanged("ValueType");
            }
        }

        private ModelItem _modelItem;
        public ModelItem ModelItem
        {
            get { return _modelItem; }
            set
            {
                if (_modelItem == value) return;

                _modelItem = value;
                RaisePropertyChanged("ModelItem");
            }
        }

        public bool? ShowDialog()
        {
            var browseWindow = CreateBrowseWindow();

            browseWindow.Title = Properties.Resources.VariablesBrowseTitle;

            var result = browseWindow.ShowDialog();
            if (result == true)
            {
                // In variable mode, Value becomes the selected variable's name, or null when none
                // is selected; IsExpression keeps its previous state.
                if (browseWindow.ViewModel.Mode == VariableSelectionMode.Variable)
                {
                    Value = browseWindow.ViewModel.SelectedVariableItem == null ? null : browseWindow.ViewModel.SelectedVariableItem.Name;
                }
                else
                {
                    // Otherwise Value is the expression text of the chosen argument, or null when
                    // there is none, and the value is flagged as an expression either way.
                    var x = browseWindow.ViewModel.ExpressionArgument;
                    if (x != null)
                    {
                        Value = ActivityExpressionValidator.GetExpressionText(x.Expression);
                    }
                    else
                    {
                        Value = null;
                    }
                    IsExpression = true;
                }
            }

            // Cleared after the dialog closes, whether confirmed or not, so IsValid reports true
            // until LoadData or OnValidate builds a new one.
            ViewModel = null;

            return result;
        }

        private VariablesBrowseObjectViewModel CreateVariablesBrowseObjectViewModel(Argument argument, Type argumentType, VariablesEditorArgumentsAttribute objectAttributeEditorArguments, ModelItem activityModelItem, bool isReadOnly = false)
        {

            // With no argument, the request is built without an initial list; otherwise the
            // argument is its single preset item. Multi-select is false in both cases.
            var contentRequest = argument == null
                ? new PropertyTypeContentRequest<VariablesEditorArgumentsAttribute, Argument>(objectAttributeEditorArguments,
                    false,
                    activityModelItem,
                    string.Empty,
                    string.Empty,
                    argumentType,
                    isReadOnly)
                : new PropertyTypeContentRequest<VariablesEditorArgumentsAttribute, Argument>(new List<Argument>{argument},
                    objectAttributeEditorArguments,
                    false,
                    activityModelItem,
                    string.Empty,
                    string.Empty,
                    argumentType,
                    isReadOnly);

            return new VariablesBrowseObjectViewModel(contentRequest, false);
        }

        private BrowseVariables CreateBrowseWindow()
        {
            BrowseVariables browseWindow = null;

            // Each opening builds a fresh view model from the current Value, so edits made in a
            // cancelled dialog do not carry over to the next one.
            PrepareViewModel();
            browseWindow = new BrowseVariables(this.ViewModel);

            var window = System.Windows.Application.Current.GetActiveWindow();

            browseWindow.Owner = window;

            return browseWindow;
        }

        private void PrepareViewModel()
        {
            Argument argument = null;
            VariablesEditorArgumentsAttribute objectAttributeEditorArguments = new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In);
            // Created even when Value is null, because its runtime type is still needed; for
            // example, ValueType int yields an InArgument<int>, whose type is passed on as
            // argumentType.
            var newArgument = Argument.Create(ValueType, ArgumentDirection.In);

            var type = newArgument.GetType();
            if (Value != null)
            {
                // Value is handed to the VisualBasicValue<ValueType> constructor taking expression
                // text, so it must be a string; for example, bool and "x > 3" give
                // VisualBasicValue<bool>("x > 3").
                var constructed = typeof(VisualBasicValue<>).MakeGenericType(ValueType);
                var expression = (ActivityWithResult)Activator.CreateInstance(constructed, Value);

                newArgument.Expression = expression;
                argument = newArgument;
            }

            ViewModel = CreateVariablesBrowseObjectViewModel(argument, type, objectAttributeEditorArguments, ModelItem, IsReadOnly);
        }

        private VariablesBrowseObjectViewModel _viewModel;
        private VariablesBrowseObjectViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
            }
        }

        /// <summary>
        /// Load Data
        /// </summary>
        public override void LoadData()
        {
            // Collects messages in a new visitor and calls SetError only when the visitor's text
            // is non-empty.
            ErrorMessageVisitor visitor = new ErrorMessageVisitor();
            LoadData(visitor);
            if (!String.IsNullOrEmpty(visitor.ToString()))
            {
                SetError(visitor.ToString());
            }
        }

        /// <summary>
        /// Load Data
        /// </summary>
        public override void LoadData(ErrorMessageVisitor errorMessageVisitor)
        {
            // Rebuilds from the current Value each time, loads the inner view model first and then
            // lets the base class load with the same visitor.
            PrepareViewModel();
            ViewModel.LoadData(errorMessageVisitor);
            base.LoadData(errorMessageVisitor);
        }

        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);

            // Reuses an existing inner view model and builds one only when none exists; it is
            // loaded without a visitor and then validated into the given one.
            if (ViewModel == null)
               PrepareViewModel();
            ViewModel.LoadData();
            ViewModel.Validate(errorMessageVisitor);
        }

        /// <summary>
        /// Without an inner view model, validity reads as true, and the setter only raises the
        /// notification while the assigned value is dropped.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                if (ViewModel != null)
                {
                    return ViewModel.IsValid;
                }

                return true;
            }
            set
            {
                if (ViewModel != null)
                {
                    ViewModel.IsValid = value;
                }
                RaisePropertyChanged("IsValid");
            }
        }

    }
}
