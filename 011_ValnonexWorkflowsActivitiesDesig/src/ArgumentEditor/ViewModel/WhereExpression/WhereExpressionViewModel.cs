/*
 * Edits an ASQL where-condition for an activity argument: an expression template plus an
 * observable list of named parameters, packaged for callers as an ObjectExpression. Any change to
 * the expression, the prefix or the parameters, including a property change on a parameter, goes
 * through OnObjectExpressionChanged, which raises PropertyChanged and the ObjectExpressionChanged
 * event with a freshly built ObjectExpression. Commands add parameters by hand or from tree nodes,
 * which also append a condition to the expression, remove a selection of them, or open a separate
 * copy in EditAction and copy it back when that returns true. Validation checks each parameter,
 * then unique names, then the built expression. Saving repeats the expression check before the
 * base save.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.WPF.Controls.Commands;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Asql;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema;
using Valnonex.Workflows.Activities.Design.Components;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.WhereExpression
{
    /// <summary>
    /// contains the expression in the asql syntax and a collection of the parameters used within the expression
    /// </summary>
    public class WhereExpressionViewModel : ContentViewModel, ICloneable, IParameterOwnerViewModel
    {
        private string _expression;
        private bool _orOperationEnabled;
        private bool _andOperationEnabled;
        private WorkflowVariableManager _variableManager;
        private ViewModelBase _parentModel;
        private SchemaEntryDescriptor _dataDefinition;
        public WorkflowModelManager WorkflowModelManager { get; } = new WorkflowModelManager();
        public WhereExpressionViewModel()
            : this(null)
        {
            
        }

        /// <summary>
        /// When a parent is given, its read-only state is copied now and kept in step through its
        /// PropertyChanged event; the parameterless constructor passes null, so that instance has
        /// no such link.
        /// </summary>
        public WhereExpressionViewModel(ViewModelBase parentModel) : base()
        {
            EditCommand = new DelegateCommand(OnEditExecute);
            AddParameterCommand = new DelegateCommand(OnAddParameterExecute, OnAddParametersCanExecute);
            RemoveParametersCommand = new DelegateCommand(OnRemoveParametersExecute, OnRemoveParametersCanExecute);
            AddParamaterFromDataTreeStructureCommand = new DelegateCommand(OnAddParamaterFromDataTreeStructureCommandExecute);

            Parameters = new ObservableCollection<Parameter>();
            // Subscribed before any parameter is added, so parameters added later (also by Clone
            // and the ObjectExpression setter) are hooked for change notification.
            Parameters.CollectionChanged += ParametersCollectionChanged;
            // Set on the field, so no change notification is raised during construction.
            _andOperationEnabled = true;
            _parentModel = parentModel;
            EditorViewModel = new AsqlEditorViewModel();
            ParameterTypesProvider = new DataTypesParametersProvider();
            if (_parentModel != null)
            {
                IsReadOnly = _parentModel.IsReadOnly;
                _parentModel.PropertyChanged += ParentModelPropertyChanged;
            }
        }

        /// <summary>
        /// Rechecks the built expression right before the base save; on failure the error is shown
        /// and the base save is skipped, so nothing is stored.
        /// </summary>
        protected override void OnSaveExecute(object obj)
        {
            var builder = new DesignerAsqlExpressionBuilder(ObjectExpression);
            if (!builder.Validate(true))
            {
                ErrorMessage = string.Format(Resources.WhereExpressionNotValid, builder.ErrorMessage);
                SetError(ErrorMessage);
                return;
            }
            base.OnSaveExecute(obj);
        }

        /// <summary>
        /// Runs the full OnValidate chain after the base load, so a stored expression that is no
        /// longer valid shows its error as soon as it is opened.
        /// </summary>
        public override void LoadData()
        {
            base.LoadData();
            ErrorMessageVisitor errorMessage = new ErrorMessageVisitor();
            var isValid = Validate(errorMessage);
            if (!isValid) SetError(errorMessage.ToString());
        }

        private void ParentModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsReadOnly))
                IsReadOnly = _parentModel.IsReadOnly;
        }

        public event ObjectExpressionChangedHandler ObjectExpressionChanged;

        /// <summary>
        /// Each read of ObjectExpression builds a new instance, so listeners receive a snapshot of
        /// the current state, not a shared object.
        /// </summary>
        protected void OnObjectExpressionChanged()
        {
            RaisePropertyChanged(() => ObjectExpression);
            if (ObjectExpressionChanged != null) ObjectExpressionChanged(this, ObjectExpression);
        }

        public string Expression
        {
            get { return _expression; }
            set
            {
                // Only a real change notifies, which stops loops when bound controls write back
                // the same text.
                if (_expression != value)
                {
                    _expression = value;
                    RaisePropertyChanged("Expression");
                    OnObjectExpressionChanged();
                }
            }
        }

        public ObservableCollection<Parameter> Parameters { get; }

        public ICommand EditCommand { get; }

        public ICommand RemoveParametersCommand { get; }

        public ICommand AddParameterCommand { get; }

        public ICommand AddParamaterFromDataTreeStructureCommand { get; }

        /// <summary>
        /// Returns null when no activity is attached; otherwise only In-direction variables
        /// assignable to the given type are listed.
        /// </summary>
        public IDictionary<string, ReferenceItem> GetVariables(Type variableValueType)
        {
            return ActivityModelItem != null ? VariableManager.GetVariables(ArgumentDirection.In, variableValueType, false) : null;
        }

        public IParameterTypesProvider ParameterTypesProvider { get; set; }

        public IList<string> ParameterNames => null;

        public ModelItem ActivityModelItem { get; set; }

        public Func<WhereExpressionViewModel, bool> EditAction { get; set; }

        public SchemaEntryDescriptor DataDefinition
        {
            get
            {
                return _dataDefinition;
            }
            set
            {
                if (_dataDefinition == value) return;
                _dataDefinition = value;
                RaisePropertyChanged(() => DataDefinition);
            }
        }

        public TreeViewItemViewModel TreeViewItemViewModel { get; set; }

        public bool OrOperationEnabled
        {
            get { return _orOperationEnabled; }
            set
            {
                _orOperationEnabled = value;
                RaisePropertyChanged("OrOperationEnabled");
            }
        }

        public bool AndOperationEnabled
        {
            get { return _andOperationEnabled; }
            set
            {
                _andOperationEnabled = value;
                RaisePropertyChanged("AndOperationEnabled");
            }
        }

        private string _parametersPrefix;

        /// <summary>
        /// Unlike Expression, the setter notifies even when the value is unchanged, and it also
        /// rebuilds the object expression because the prefix is passed into its constructor.
        /// </summary>
        public string ParametersPrefix
        {
            get { return _parametersPrefix; }
            set
            {
                _parametersPrefix = value;
                RaisePropertyChanged("ParametersPrefix");
                OnObjectExpressionChanged();
            }
        }

        public Func<string> GetNewVariable { get; set; }

        /// <summary>
        /// Created lazily from ActivityModelItem at first access and then kept, so setting
        /// ActivityModelItem later does not replace an already created manager.
        /// </summary>
        public WorkflowVariableManager VariableManager
        {
            get
            {
                return _variableManager ?? (_variableManager = new WorkflowVariableManager(ActivityModelItem));
            }
        }

        public ObjectExpression ObjectExpression
        {
            get
            {
                // Returns null only when both the schema entry and the expression text are
                // missing.
                if (DataDefinition == null && string.IsNullOrEmpty(Expression))
                    return null;

                var expression = new ObjectExpression(ParametersPrefix)
                {
                    ExpressionTemplate = Expression,
                    SchemaEntityId = DataDefinition.Id,
                    Parameters = Parameter.GetObjectExpressionParameters(Parameters)
                };
                return expression;
            }
            // Assigned in this order, each step raising its own change event; the schema id is
            // written into the existing DataDefinition, which therefore must already be set, and
            // parameters are rebuilt with this instance as owner.
            set
            {
                ParametersPrefix = value.ParametersPrefix;
                Expression = value.ExpressionTemplate;
                DataDefinition.Id = value.SchemaEntityId;
                Parameter.PopulateParameters(Parameters, value.Parameters, this);
            }
        }

        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(Expression) && !Parameters.Any();
            }
        }
        private AsqlEditorViewModel _editorViewModel;
        public AsqlEditorViewModel EditorViewModel
        {
            get { return _editorViewModel; }
            set
            {
                if (_editorViewModel == value) return;
                _editorViewModel = value;
                RaisePropertyChanged("EditorViewModel");
            }
        }

        /// <summary>
        /// Each of the two steps raises ObjectExpressionChanged, so listeners see two updates.
        /// </summary>
        public void Clear()
        {
            Expression = string.Empty;
            Parameters.Clear();
        }

        /// <summary>
        /// Parameters are recreated with the clone as owner so their notifications reach the clone;
        /// the expression is copied through the field, so the clone raises no change event while
        /// being built.
        /// </summary>
        public object Clone()
        {
            WhereExpressionViewModel clone = new WhereExpressionViewModel(_parentModel);
            clone.ActivityModelItem = this.ActivityModelItem;
            clone.DataDefinition = this.DataDefinition;
            clone._expression = this._expression;
            foreach (Parameter p in this.Parameters)
            {
                clone.Parameters.Add(Parameter.CreateFromParameter(p, clone));
            }
            return clone;
        }

        /// <summary>
        /// Runs the full validation on every query, so the save command stays disabled while any
        /// parameter, name or expression check fails.
        /// </summary>
        protected override bool OnSaveCanExecute(object obj)
        {
            return !IsReadOnly && Validate(new ErrorMessageVisitor());
        }

        /// <summary>
        /// Stops at the first failure and stores only that message; the finally block hands this
        /// instance to the visitor on every path, including the early returns, so the collected
        /// error always reflects the last check done.
        /// </summary>
        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);
            try
            {
                for (int i = 0; i < Parameters.Count; i++)
                {
                    Parameter item = Parameters[i];
                    if (!item.Validate())
                    {
                        // The reported position is one-based, so a failure of Parameters[0] is
                        // shown as parameter 1.
                        ErrorMessage = string.Format(Resources.WhereExpressionNotValid,
                            string.Format(Resources.InvalidParameterMessage, i + 1,
                                item.ErrorMessage));
                        return;
                    }
                }
                // Groups parameters by name and takes the first name used more than once; with
                // "A", "B", "A" it reports "A".
                string duplicateName = Parameters.GroupBy(item => item.Name).Where(item => item.Count() > 1).Select(item => item.Key).FirstOrDefault();
                if (!string.IsNullOrEmpty(duplicateName))
                {
                    ErrorMessage = string.Format(Resources.WhereExpressionNotValid, string.Format(Resources.DuplicateParameterName, duplicateName));
                    return;
                }

                var validator = new DesignerAsqlExpressionBuilder(ObjectExpression);
                if (!validator.Validate(false))
                {
                    ErrorMessage = string.Format(Resources.WhereExpressionNotValid, validator.ErrorMessage);
                    return;
                }
            }
            finally
            {
                errorMessageVisitor.Accept(this);
            }
        }

        /// <summary>
        /// Works on a separate instance so that cancelling the editor leaves this one unchanged;
        /// without an EditAction nothing happens.
        /// </summary>
        private void OnEditExecute(object obj)
        {
            if (EditAction is null)
            {
                return;
            }

            var expressionViewModel = new WhereExpressionViewModel(_parentModel){
                Expression = Expression,
                ActivityModelItem = ActivityModelItem,
                DataDefinition = DataDefinition
            };
            // The tree offered in the editor depends on the schema type; if the lookup by name
            // fails the edit is silently abandoned.
            if (DataDefinition.SchemaType == SchemaType.ConfigurationItem)
            {
                var configurationItemResult = SchemaMetadataClient.GetConfigurationItemByName(DataDefinition.Name);
                if (!configurationItemResult.IsValid) return;

                expressionViewModel.TreeViewItemViewModel = new ConfigurationItemViewModel(configurationItemResult.Result);
            }
            else
            {
                var definitionResult = SchemaMetadataClient.GetDataDefinitionByName(DataDefinition.Name);
                if (!definitionResult.IsValid) return;

                expressionViewModel.TreeViewItemViewModel = new DataDefinitionViewModel(definitionResult.Result,
                                                new SchemaTreeViewFilter() { ShowRelatedDataDefinitions = true });
            }
            foreach (Parameter p in Parameters)
            {
                expressionViewModel.Parameters.Add(Parameter.CreateFromParameter(p, expressionViewModel));
            }
            // Only a true result copies back; parameters are recreated with this instance as owner
            // so they stay hooked to this model's handlers.
            if (EditAction(expressionViewModel))
            {
                Expression = expressionViewModel.Expression;
                Parameters.Clear();
                foreach (Parameter p in expressionViewModel.Parameters)
                {
                    Parameters.Add(Parameter.CreateFromParameter(p, this));
                }
            }
        }

        private void OnAddParameterExecute(object obj)
        {
            // The default name uses the current count, e.g. "Parameter2" when two exist; it is not
            // checked against existing names, and a clash is reported later by the duplicate-name
            // check in OnValidate.
            Parameters.Add(new Parameter(this, false){ Name = string.Format("Parameter{0}", Parameters.Count) });
        }

        private void OnRemoveParametersExecute(object obj)
        {
            // The items are copied to a new list first, so removing from Parameters cannot change
            // the sequence being walked when the argument reflects a selection of that collection.
            var parameters = obj as IList;
            if (parameters != null)
            {
                var list = parameters.Cast<Parameter>().ToList();
                list.ForEach(item => Parameters.Remove(item));
            }
        }

        private bool OnAddParametersCanExecute(object o)
        {
            return !IsReadOnly;
        }

        private bool OnRemoveParametersCanExecute(object o)
        {
            var list = o as IList;
            return (list != null && list.Count > 0 && !IsReadOnly);
        }

        private void OnAddParamaterFromDataTreeStructureCommandExecute(object obj)
        {
            string syntax, name;
            Type type;
            string expression;

            if (obj is AttributeViewModel attribute)
            {
                name = attribute.Attribute.Name;
                syntax = "{0} = @{1}";
                type = DataTypeManager.Instance.GetGeneralType(attribute.Attribute.Datatype);
                expression = attribute.Expression;
            }
            else if (obj is RelationAttributeViewModel relatedAttribute)
            {
                name = relatedAttribute.RelationAttribute.Name;
                syntax = "{0} IN (@{1})";
                type = typeof(Guid);
                expression = relatedAttribute.Expression;
            }
            else if (obj is DisplayExpressionTreeViewItem displayExpression)
            {
                name = "DisplayString";
                syntax = "({0}) = @{1}";
                type = typeof(string);
                expression = displayExpression.Expression;
            }
            else
            {
                return;
            }

            // Keeps only letters and digits so the result can follow "@" as a parameter name, e.g.
            // "First Name" becomes "FirstName".
            name = new string(name.Where(char.IsLetterOrDigit).ToArray());
            var number = GetAvailableNumber(name);
            // A result of 0 means no parameter starts with this name, so the bare name is used
            // without a suffix.
            string parameterName = string.Format("{0}{1}", name, number == 0 ? string.Empty : number.ToString());
            var expressionOperation = string.IsNullOrEmpty(Expression) ? string.Empty : OrOperationEnabled ? " OR " : " AND ";
            Expression = Expression + expressionOperation + string.Format(syntax, expression, parameterName);
            var parameter = new Parameter(this, false) { Name = parameterName };
            // The type is applied after the name is set and before the parameter is added, so the
            // collection handler hooks an already typed parameter.
            parameter.AdjustType(type);
            Parameters.Add(parameter);
        }

        /// <summary>
        /// Finds the lowest free numeric suffix for a name. A bare match counts as 1 and a suffix
        /// of 0 or below also counts as 1; suffixes that are not integers are ignored.
        /// </summary>
        private int GetAvailableNumber(string name)
        {
            IEnumerable<string> names = Parameters.Select(item => item.Name).Where(s => s.StartsWith(name));
            List<int> numbers = new List<int>();
            foreach (string parameterName in names)
            {
                string numberStr = parameterName.Substring(name.Length);
                int number = 0;
                if (numberStr.Length == 0)
                {
                    numbers.Add(1);
                }
                else if (int.TryParse(numberStr, out number))
                {
                    numbers.Add(Math.Max(number, 1));
                }
            }
            if (numbers.Count == 0) return 0;
            else
            {
                // Walks the sorted numbers until a gap appears. Example: "Name", "Name1", "Name3"
                // give 1, 1, 3; n becomes 1, stays 1, then 3 is greater than 2, so 2 is returned
                // and "Name2" is used.
                numbers.Sort();
                int n = 0;
                foreach (int number in numbers)
                {
                    if (number > n + 1)
                        break;
                    else
                        n = number;
                }
                return n + 1;
            }
        }

        /// <summary>
        /// Fires on every kind of change, including removals and Clear, so the expression snapshot
        /// always matches the current list; only added items get a property handler.
        /// </summary>
        private void ParametersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnObjectExpressionChanged();
            if (e.NewItems != null)
            {
                foreach (Parameter item in e.NewItems)
                {
                    item.PropertyChanged += ParameterPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Any property change of a parameter, such as its name or type, alters the built object
        /// expression, so listeners are notified again.
        /// </summary>
        private void ParameterPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnObjectExpressionChanged();
        }

    }
}
