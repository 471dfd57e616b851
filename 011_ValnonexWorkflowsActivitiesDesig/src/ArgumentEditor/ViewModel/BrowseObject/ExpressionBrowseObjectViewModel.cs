/*
 * Backs an argument editor in which the user enters workflow expressions that must evaluate to a
 * Guid and collects them as ExpressionObjectReference entries. The Expression property holds an
 * Argument whose inner activity is checked by ActivityExpressionValidator against the activity
 * model item, and the IDataErrorInfo indexer reports that error for the "Expression" binding. The
 * add command validates, rejects case-insensitive duplicate texts, appends the new reference to
 * both the base Content list and SelectedExpressions, then calls the ClearExpression callback.
 * LoadDataContext rebuilds SelectedExpressions from saved Content, UnSelectContent removes from
 * both lists, and OnValidate revalidates each stored expression text before the error visitor
 * reads this object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Activities;
using System.Activities.Presentation.Model;

using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.Validation;
using Valnonex.WPF.Controls.Commands;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Managers;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject
{
    public class ExpressionBrowseObjectViewModel : ArgumentContentViewModel<RelatedObjectEditorArgumentsAttribute, ObjectReference>,
        IDataErrorInfo
    {
        /// <summary>
        /// Enabled only while ExpressionString has non-blank text and CanAddExpression is true.
        /// </summary>
        private readonly DelegateCommand _addExpressionCommand;
        /// <summary>
        /// Expected to hold a System.Activities Argument; GetExpression casts it, so any other
        /// non-null object would throw there.
        /// </summary>
        private object _expression;

        /// <summary>
        /// Kept in step with Content: every add or removal made in this class touches both lists.
        /// </summary>
        private readonly ObservableCollection<ExpressionObjectReference> _expressionItems =
            new ObservableCollection<ExpressionObjectReference>();

        public ExpressionBrowseObjectViewModel(
            ModelItemArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference>
                modelItemArgumentContentRequest)
            : base(modelItemArgumentContentRequest)
        {
            _addExpressionCommand =
                new DelegateCommand(AddExpressionCommandExecuted, AddExpressionCommandCanExecute);
        }

        public ICommand AddExpressionCommand
        {
            get { return _addExpressionCommand; }
        }

        /// <summary>
        /// Gets the activity model item.
        /// </summary>
        /// <value>
        /// The activity model item.
        /// </value>
        public ModelItem ActivityModelItem
        {
            // The cast relies on the base class keeping the request that was passed to the
            // constructor as ContentRequest.
            get { return ((ModelItemArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference>)ContentRequest).ActivityModelItem; }
        }

        /// <summary>
        /// Set by the view and called at the end of the add command so the input can be reset; it
        /// may be null.
        /// </summary>
        internal Action ClearExpression { get; set; }

        /// <summary>
        /// Only ExpressionObjectReference entries are copied from Content, and other
        /// ObjectReference kinds are skipped. Returning this makes the view model itself the data
        /// context.
        /// </summary>
        protected override object LoadDataContext()
        {
            if (Content != null && Content.Any())
            {
                foreach (ObjectReference objectReference in Content)
                {
                    ExpressionObjectReference expressionObjectReference = objectReference as ExpressionObjectReference;
                    if (expressionObjectReference == null) continue;

                    SelectedExpressions.Add(expressionObjectReference);
                }
            }

            // The loaded count changes CanAddExpression when single selection is in force.
            RaisePropertyChanged("CanAddExpression");

            return this;
        }

        /// <summary>
        /// Builds a hint from TargetCIs split into configuration items and data sources. For
        /// example, a single data source "Orders" with MultiSelect set gives "Use a expression(-s)
        /// which keeps ID(-s) of the 'Orders' Data Definition". Unmatched mixes, such as two data
        /// sources plus one configuration item, fall through to null.
        /// </summary>
        public string Description
        {
            get
            {
                if (EditorArguments.TargetCIs != null && EditorArguments.TargetCIs.Count > 0)
                {
                    // Fills the {1} or {2} placeholder of the singular and short-list texts.
                    string suffix = EditorArguments.MultiSelect ? "(-s)" : string.Empty;
                    string[] targetCisArray =
                        EditorArguments.TargetCIs.Where(
                            i => i.SchemaObjectType == SchemaObjectType.ConfigurationItem).Select(
                            i => i.SchemaObjectName).ToArray();
                    string[] targetDtsArray =
                        EditorArguments.TargetCIs.Where(i => i.SchemaObjectType == SchemaObjectType.DataSource).Select(
                            i => i.SchemaObjectName).ToArray();

                    if (targetDtsArray.Length == 1 && targetCisArray.Length == 0)
                    {
                        return string.Format("Use a expression{1} which keeps ID{1} of the {0} Data Definition",
                            GetTargetNameTitle(targetDtsArray[0]), suffix);
                    }
                    if (targetDtsArray.Length == 0 && targetCisArray.Length == 1)
                    {
                        return string.Format("Use a expression{1} which keeps ID{1} of the {0} Configuration Item",
                            GetTargetNameTitle(targetCisArray[0]), suffix);
                    }

                    string dts = string.Join(", ", targetDtsArray);

                    if (targetDtsArray.Length > 1 && targetCisArray.Length == 0)
                    {
                        // Eight or more names switch to a generic text with no list and no suffix.
                        if (targetDtsArray.Length < 8)
                        {
                            return string.Format("Use a expression{1} which keeps ID{1} of one of the following Data Defintions: {0}",
                                dts, suffix);
                        }

                        return "Use a expression which keeps IDs of Data Defintion";
                    }
                    string cis = string.Join(", ", targetCisArray);
                    if (targetDtsArray.Length == 0 && targetCisArray.Length > 1)
                    {
                        if (targetCisArray.Length < 8)
                        {
                            return string.Format("Use a expression{1} which keeps ID{1} of one of the following Configuration Items: {0}",
                                cis, suffix);
                        }

                        return "Use a expression which keeps IDs of a Configuration Item";
                    }
                    if (targetDtsArray.Length > 1 && targetCisArray.Length > 1)
                    {
                        return string.Format(
                            "Use a expression{2} which keeps ID{2} of one of the following Configuration Items ({0}) or Data Defintions({1})",
                            cis, dts, suffix);
                    }

                    if (targetDtsArray.Length == 1 && targetCisArray.Length == 1)
                    {
                        return string.Format(
                            "Use a expression{2} which keeps ID{2} of one of the {0} Configuration Item or {1} Data Defintions",
                            GetTargetNameTitle(targetCisArray[0]), GetTargetNameTitle(targetDtsArray[0]), suffix);
                    }
                }
                // Also reached when there are no targets or when none of the count combinations
                // above applies.
                return null;
            }
        }

        public ObservableCollection<ExpressionObjectReference> SelectedExpressions
        {
            get { return _expressionItems; }
        }

        private string GetTargetNameTitle(string name)
        {
            // An empty name reads as "any", e.g. "of the any Configuration Item".
            if (string.IsNullOrEmpty(name)) return "any";
            return string.Format("'{0}'", name);
        }

        /// <summary>
        /// Only tested for blank text by the can-execute check; the stored text comes from the
        /// validated activity instead.
        /// </summary>
        public string ExpressionString { get; set; }

        public object Expression
        {
            get { return _expression; }
            set
            {
                // Reference comparison, so assigning the same instance again raises no
                // notification.
                if (_expression == value) return;

                _expression = value;
                RaisePropertyChanged("Expression");
            }
        }

        /// <summary>
        /// Result type handed to the validator, both for the editor input and for stored
        /// expressions.
        /// </summary>
        public Type ExpresionType
        {
            get { return typeof(Guid); }
        }

        /// <summary>
        /// Null or invalid input returns without calling ClearExpression, so the entered text
        /// stays. A duplicate is matched case-insensitively ("id1" equals "ID1"); it is not added,
        /// but the input is still cleared.
        /// </summary>
        private void AddExpressionCommandExecuted(object arg)
        {
            if (Expression == null) return;
            if (!IsExpressionValid) return;

            ActivityWithResult activity = GetExpression();
            string expressionString = ActivityExpressionValidator.GetExpressionText(activity);

            if (!SelectedExpressions.Any(a => a.Expression.Equals(expressionString, StringComparison.OrdinalIgnoreCase)))
            {
                // ResultSchemaObject copies the BaseCI descriptor when one is set. IsMultiple
                // comes from TypeMatches on fixed types and does not depend on the expression
                // being added.
                var eor = new ExpressionObjectReference
                {
                    ResultSchemaObject = EditorArguments.BaseCI != null
                        ? new SchemaObjectDescriptor(EditorArguments.BaseCI.ObjectId,
                            EditorArguments.BaseCI.SchemaObjectType, EditorArguments.BaseCI.SchemaObjectName)
                        : null,
                    IsMultiple =
                        WorkflowVariableManager.TypeMatches(typeof(IEnumerable<Guid>), typeof(Guid)),
                    Expression = expressionString
                };

                // Content starts out null when nothing has been saved yet.
                if (Content == null) Content = new List<ObjectReference>();

                Content.Add(eor);

                SelectedExpressions.Add(eor);

                RaisePropertyChanged("Content");
            }

            RaisePropertyChanged("CanAddExpression");

            if (ClearExpression != null) ClearExpression();
        }

        private bool AddExpressionCommandCanExecute(object arg)
        {
            if (string.IsNullOrWhiteSpace(ExpressionString)) return false;
            if (!CanAddExpression)
                return false;

            return true;
        }

        public bool CanAddExpression
        {
            // Read-only mode always blocks adding. Otherwise single selection allows one
            // expression: with one already selected and no multi selection this gives false.
            get { return !IsReadOnly && (AllowMultiSelection || SelectedExpressions == null || !(SelectedExpressions.Count > 0)); }
        }

        /// <summary>
        /// Validates the inner activity of the current Expression; when Expression is null, the
        /// validator receives null.
        /// </summary>
        private string TryGetExpressionError()
        {
            ActivityWithResult activity = GetExpression();

            string error = ActivityExpressionValidator.Validate(
                ActivityModelItem,
                ExpresionType,
                activity);
            return error;
        }

        private ActivityWithResult GetExpression()
        {
            if (Expression == null) return null;
            return ((Argument)Expression).Expression;
        }

        private bool IsExpressionValid
        {
            // Valid means the validator returned null, empty or whitespace.
            get { return string.IsNullOrWhiteSpace(TryGetExpressionError()); }
        }

        /// <summary>
        /// The getter always returns null, so each assignment acts as a removal request. The first
        /// item equal to the value is removed from SelectedExpressions and Content, iterating over
        /// a snapshot so the collection can change.
        /// </summary>
        public ExpressionObjectReference UnSelectContent
        {
            get { return null; }
            set
            {
                if (value == null) return;

                foreach (ExpressionObjectReference item in SelectedExpressions.ToArray())
                {
                    if (item.Equals(value))
                    {
                        SelectedExpressions.Remove(item);
                        Content.Remove(item);
                        RaisePropertyChanged("Content");
                        RaisePropertyChanged("CanAddExpression");
                        break;
                    }
                }
            }
        }

        public bool AllowMultiSelection
        {
            // Both the editor attribute and an array result value are required.
            get { return EditorArguments.MultiSelect && IsResultValueArray; }
        }

        protected override bool OnSaveCanExecute(object obj)
        {
            // A mandatory argument whose content is obsolete can always be saved, whatever the
            // base rules say.
            if (EditorArguments.IsMandatory && IsContentObsolete) return true;

            return base.OnSaveCanExecute(obj);
        }

        /// <summary>
        /// Runs the base validation first, then revalidates each stored expression text against the
        /// Guid result type.
        /// </summary>
        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);
            try
            {
                if (Content != null && Content.Any())
                {
                    // Content that holds references but produced no expressions, for example only
                    // non-expression references, is marked obsolete.
                    if (SelectedExpressions.Count == 0 && Content.Count > 0)
                        IsContentObsolete = true;

                    var invalidItems = new StringBuilder();
                    foreach (ExpressionObjectReference expressionObjectReference in SelectedExpressions)
                    {
                        string errorMessage = ActivityExpressionValidator.Validate(
                            ActivityModelItem,
                            ExpresionType,
                            expressionObjectReference.Expression);
                        if (!string.IsNullOrWhiteSpace(errorMessage))
                            invalidItems.AppendLine(errorMessage);
                    }
                    // Messages are placed one per line after a newline, e.g. "Invalid expressions:
                    // " + newline + "msg1" + newline + "msg2".
                    if (invalidItems.Length > 0)
                        ErrorMessage = string.Format("Invalid expressions: {1}{0}", invalidItems.ToString(), Environment.NewLine);
                }
            }
            finally
            {
                // In finally, so the visitor reads this object even if a validation call throws.
                errorMessageVisitor.Accept(this);
            }
        }

        /// <summary>
        /// With single selection, choosing an item saves at once; with multi selection, saving
        /// waits for an explicit command.
        /// </summary>
        protected override void SelectItemCommandExecute(object obj)
        {
            if (!AllowMultiSelection)
            {
                SaveCommand.Execute(this);
            }
        }

        /// <summary>
        /// Drops the expressions only when the content is both obsolete and empty; the change
        /// notification is raised in every case.
        /// </summary>
        protected override void ClearSelectedObjectsCollection()
        {
            if (IsContentObsolete && (Content == null || !Content.Any()))
            {
                SelectedExpressions.Clear();
                Content = null;
            }

            RaisePropertyChanged("SelectedExpressions");
        }

        #region IDataErrorInfo

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <returns>
        /// The error description for the property.
        /// </returns>
        /// <param name="columnName">The name of the property whose error message to get. </param>
        public string this[string columnName]
        {
            // Only the "Expression" column is checked, and an empty editor (null Expression) is
            // not an error.
            get
            {
                switch (columnName)
                {
                    case "Expression":
                        if (Expression == null) return null;

                        string error = TryGetExpressionError();
                        if (!string.IsNullOrWhiteSpace(error)) return error;
                        break;
                }
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Has a private setter and is not assigned within this class; per-property errors come
        /// from the indexer.
        /// </summary>
        public string Error
        {
            get;
            private set;
        }
    }
}
