/*
 * Edits a pickup argument as a single expression. Text typed by the user, or an argument already
 * stored, becomes an ExpressionPickupReference in Content. The Expression property shows that
 * argument to the designer wrapped in a model item. LoadDataContext restores the expression from
 * existing content, and RefreshExpressionContent rebuilds the content from new text. Validation
 * checks each expression against the activity's model item and the editor's value type. Saving is
 * blocked while the first expression has errors, unless the argument is mandatory and its content
 * is obsolete.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.Argument;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.Validation;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowsePickup
{
    public class ExpressionPickupViewModel : ArgumentContentViewModel<PickupEditorArgumentsAttribute, PickupReference>
    {
        /// <summary>
        /// The activity being edited. It is the context for expression validation and the template
        /// from which raw arguments are wrapped in model items.
        /// </summary>
        private readonly ModelItem _modelItem;
        private string _expressionText;
        private object _expression;
        public ExpressionPickupViewModel(ModelItemArgumentContentRequest<PickupEditorArgumentsAttribute, PickupReference> argumentContentRequest)
            : base(argumentContentRequest)
        {
            _modelItem = argumentContentRequest.ActivityModelItem;
        }

        public ModelItem ActivityModelItem
        {
            get { return _modelItem; }
        }

        protected override object LoadDataContext()
        {
            if (Content != null && Content.Any())
            {
                var argumentValues = Content.ToList();
                ExpressionPickupReference argument;
                // Expression is restored only when content holds exactly one expression reference.
                // With several references, or a different reference type, Expression keeps its
                // previous value (null on first load), and that value is returned.
                if (argumentValues.Count == 1 && (argument = argumentValues[0] as ExpressionPickupReference) != null)
                {
                    Expression = argument.Argument;
                }
            }

            return Expression;
        }

        protected override bool OnSaveCanExecute(object obj)
        {
            // A mandatory argument with obsolete content stays savable and skips the expression
            // check. Otherwise an invalid first expression blocks saving before the base rule is
            // asked.
            if (EditorArguments.IsMandatory && IsContentObsolete)
                return true;

            if (!IsExpressionValid)
                return false;
            return base.OnSaveCanExecute(obj);
        }

        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);

            // The finally block hands this view model to the visitor on every path, including the
            // early return for empty content.
            try
            {
                // Empty content marks the argument obsolete and adds no error text.
                if (Content == null || Content.Count <= 0)
                {
                    IsContentObsolete = true;
                    return;
                }

                var expressionErrors = new StringBuilder();
                // Every expression reference is validated, not just the first. References of other
                // types are skipped, and each non-blank message goes on its own line.
                foreach (var argument in Content)
                {
                    var expressionArgument = argument as ExpressionPickupReference;
                    if (expressionArgument == null)
                        continue;

					var expressionErrorMessage = ActivityExpressionValidator.Validate(ActivityModelItem, EditorArguments.ValueType, expressionArgument.Argument.Expression);
                    if (!string.IsNullOrWhiteSpace(expressionErrorMessage))
                        expressionErrors.AppendLine(expressionErrorMessage);
                }

                if (expressionErrors.Length > 0)
                    ErrorMessage = string.Format("Invalid expressions: {1}{0}", expressionErrors.ToString(), Environment.NewLine);
            }
            finally
            {
                errorMessageVisitor.Accept(this);
            }
        }

        protected override void ClearSelectedObjectsCollection()
        {
            Content = null;
            IsContentObsolete = true;
        }

        public void RefreshExpressionContent(string text)
        {
            _expressionText = text;
            UpdateExpression(text);
        }

        /// <summary>
        /// Null or empty text leaves the current content untouched, so clearing the text does not
        /// clear the argument.
        /// </summary>
        private void UpdateExpression(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            if (Content == null)
            {
                Content = new List<PickupReference>();
            }
            else
                Content.Clear();
            // The text becomes an in-argument of the editor's value type. It replaces all prior
            // content as the only reference.
            var argument = ArgumentFactoryProvider.CreateArgument(text, new WorkflowModelManager().GetInArgumentType(EditorArguments.ValueType), EditorArguments.ValueType);
            Content.Add(new ExpressionPickupReference { Argument = argument });
            RaisePropertyChanged("Content");
        }

        /// <summary>
        /// The getter wraps a raw value in a new model item on each read, so repeated reads return
        /// different wrapper instances.
        /// </summary>
        public object Expression
        {
            get
            {
                if (!(_expression is ModelItem) && (_expression != null))
                {
                    return CreateVirtualModelItem(_expression);
                }
                return _expression;
            }
            set
            {
                // This is a reference comparison only. The setter stores a wrapped value but
                // always puts the unwrapped Argument into Content, and the cast throws if the
                // value is neither an Argument nor a model item holding one.
                if (_expression == value)
                    return;

                if (!(value is ModelItem) && value != null)
                {
                    _expression = CreateVirtualModelItem(value);
                }
                else
                    _expression = value;
                if (Content == null)
                {
                    Content = new List<PickupReference>();
                }
                else
                    Content.Clear();
                if (value != null)
                    Content.Add(new ExpressionPickupReference { Argument = (Argument)(value is ModelItem ? ((ModelItem)value).GetCurrentValue() : value) });
                RaisePropertyChanged("Content");
                RaisePropertyChanged("Expression");
            }
        }

        private string TryGetExpressionError()
        {
            var expression = GetExpression();
            return ActivityExpressionValidator.Validate(ActivityModelItem, EditorArguments.ValueType, expression);
        }

        /// <summary>
        /// Only the first reference counts. The method returns null when content is empty or that
        /// reference is not an expression, and the validator then receives null.
        /// </summary>
        private ActivityWithResult GetExpression()
        {
            if (Content == null || !(Content.Count > 0))
                return null;
            var expression = Content.First() as ExpressionPickupReference;
            if (expression == null)
                return null;
            return expression.Argument.Expression;
        }

        private bool IsExpressionValid
        {
            get { return string.IsNullOrWhiteSpace(TryGetExpressionError()); }
        }

        /// <summary>
        /// Reads ModelTreeManager through the IModelTreeItem interface of the activity's model item
        /// type. It then constructs a new instance of that same type from the manager, the value's
        /// type, the value and the activity's parent. Single throws unless exactly one matching
        /// interface and property exist.
        /// </summary>
        private object CreateVirtualModelItem(object argumentInstance)
        {
            var modelItemType = ActivityModelItem.GetType();
            var modelItemInterface = modelItemType.GetInterfaces().Single(a => a.Name == "IModelTreeItem");
            var modelTreeManagerProperty = modelItemInterface.GetProperties().Single(a => a.Name == "ModelTreeManager");
            var modelTreeManager = modelTreeManagerProperty.GetValue(ActivityModelItem, null);
            return Activator.CreateInstance(modelItemType, modelTreeManager, argumentInstance.GetType(), argumentInstance, ActivityModelItem.Parent);
        }
    }
}
