/*
 * Editor view model for binding a workflow argument to either an existing variable or a typed
 * expression. The result is kept as one Argument in the inherited Content list. LoadDataContext
 * fills an observable list with variables whose types fit the argument's type parameter, selects
 * the variable already named by the current argument, and chooses variable or expression mode from
 * that. Selecting a variable, adding one by name, or editing expression text each rebuild Content
 * through ArgumentFactoryProvider, wrapping a name in braces when a collection-typed argument
 * needs it. Generic helpers are called through reflection with the property type's first type
 * parameter, so that type must be generic.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.StringMatching;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Validation;
using Valnonex.WPF.Controls.Commands;
using Microsoft.VisualBasic.Activities;


namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject
{
    /// <summary>
    /// Content is the inherited argument list; every write in this class leaves it holding at most
    /// one Argument. EditorArguments, IsReadOnly and IsContentObsolete come from the base.
    /// </summary>
    public class VariablesBrowseObjectViewModel : ArgumentContentViewModel<VariablesEditorArgumentsAttribute, Argument>
    {
        /// <summary>
        /// The variable picked in variable mode; assigning it through the property rebuilds
        /// Content.
        /// </summary>
        private VariableItem _selectedVariableItem;
        private WorkflowVariableManager _variableManager;
        /// <summary>
        /// True in placeholder mode: the list shows variables of all types, adding is disabled, and
        /// picking a variable leaves Content untouched.
        /// </summary>
        private bool _isPlaceHolderVariables;
        /// <summary>
        /// Backing list returned as the data context; it is cleared and refilled in place, so
        /// bindings and its default collection view keep working on the same instance.
        /// </summary>
        private readonly ObservableCollection<VariableItem> _variables = new ObservableCollection<VariableItem>();
        /// <summary>
        /// Holds null or a ModelItem, because the setter wraps any other non-null value before
        /// storing it.
        /// </summary>
        private object _valueExpression = null;

        public WorkflowVariableManager VariableManager
        {
            // Created lazily on first use and reused afterwards; it is bound to the activity model
            // item from the request.
            get { return _variableManager ?? (_variableManager = new WorkflowVariableManager(ActivityModelItem)); }
        }

        private readonly ICommand _addVariableCommand;
        /// <summary>
        /// Last text passed to RefreshExpressionContent; switching back to expression mode rebuilds
        /// Content from it, and saving checks that something was typed.
        /// </summary>
        private string _expressionText;
        /// <summary>
        /// Upper-cased filter text; the filter delegate reads this field each time it runs, so it
        /// always sees the latest value.
        /// </summary>
        private string _searchCriteria;
        private ICommand _filter;

        public VariablesBrowseObjectViewModel(PropertyTypeContentRequest<VariablesEditorArgumentsAttribute, Argument> modelItemArgumentContentRequest, bool isPlaceHolderVariables = false) : base(modelItemArgumentContentRequest)
        {
            // Set through the property so listeners get the change notice; both commands are
            // created once here and returned by their properties.
            IsPlaceHolderVariables = isPlaceHolderVariables;
            _addVariableCommand = new DelegateCommand(AddVariableCommandExecute, AddVariableCommandCanExecute);
            _selectVariableMethodModeCommand = new DelegateCommand(SelectVariableMethodModeCommandExecute, null);
        }

        /// <summary>
        /// Adding is refused while read-only and in placeholder mode.
        /// </summary>
        private bool AddVariableCommandCanExecute(object obj)
        {
            if (IsReadOnly)
                return false;

            return !_isPlaceHolderVariables;
        }

        private void AddVariableCommandExecute(object obj)
        {
            // The command parameter is the new variable's name; anything other than a non-empty
            // string is ignored.
            var name = obj as string;

            if (string.IsNullOrEmpty(name))
                return;

            // LoadData runs before the lookup so the name is searched in a refreshed list;
            // selecting the match then rebuilds Content.
            LoadData();

            // ChooseVariable is closed over the argument's type parameter and invoked statically
            // with a null target; GetGenericArguments()[0] throws when the property type is not
            // generic.
            var method = GetType().GetMethod(nameof(ChooseVariable)).MakeGenericMethod(PropertyType.GetGenericArguments()[0]);
            SelectedVariableItem = method.Invoke(null, new object[] { name, _variables }) as VariableItem;

            // HasVariables is derived from the list count, so its change must be raised by hand
            // after the reload.
            RaisePropertyChanged(() => HasVariables);
            Mode = VariableSelectionMode.Variable;
        }

        public bool IsPlaceHolderVariables
        {
            get { return _isPlaceHolderVariables; }
            set
            {
                // Notifies only on an actual change.
                if (!(_isPlaceHolderVariables == value))
                {
                    _isPlaceHolderVariables = value;
                    RaisePropertyChanged(() => IsPlaceHolderVariables);
                }
            }
        }

        public bool HasVariables
        {
            get { return _variables.Count > 0; }
        }

        public PropertyTypeContentRequest<VariablesEditorArgumentsAttribute, Argument> Request
        {
            // Null when the content request is of another type; most members below dereference it.
            get { return ContentRequest as PropertyTypeContentRequest<VariablesEditorArgumentsAttribute, Argument>; }
        }

        public string ActivityName
        {
            get
            {
                var activity = ActivityModelItem.GetCurrentValue() as Activity;
                if (activity == null)
                    return string.Empty;

                var activityType = activity.GetType();

                // Generic type names carry a backtick and arity, so a type named Foo`1 yields Foo;
                // non-generic names are returned as they are, and a value that is not an Activity
                // yields an empty string.
                return activityType.IsGenericType ? activityType.Name.Substring(0, activityType.Name.IndexOf("`")) : activityType.Name;
            }
        }

        public void RefreshExpressionContent(string text)
        {
            // The text is stored even when empty, but UpdateExpression ignores empty text, so the
            // current Content then stays in place.
            _expressionText = text;
            UpdateExpression(text);
        }

        private void UpdateExpression(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            // Content is replaced by a single argument, never appended to.
            if (Content == null)
            {
                Content = new List<Argument>();
            }
            else
            {
                Content.Clear();
            }

            // The target is the property type's first type parameter, e.g. InArgument<List<int>>
            // gives List<int>.
            text = GetTextAssumeCollection(text, PropertyType.GetGenericArguments()[0]);

            var argument = ArgumentEditor.Common.Argument.ArgumentFactoryProvider.CreateArgument(text, PropertyType, PropertyType.GetGenericArguments()[0]);

            Content.Add(argument);
            // Names are raised as strings; the private IsExpressionValid re-runs validation on
            // every read, and invalidating RequerySuggested makes command buttons re-evaluate
            // CanExecute.
            RaisePropertyChanged("Content");
            RaisePropertyChanged("ValueExpression");
            RaisePropertyChanged("IsExpressionValid");
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Decides whether a name must be wrapped in braces before it becomes an argument. This
        /// applies only when the target is an array or is or implements ICollection&lt;&gt;, and
        /// then only when the variable's value type can't be assigned to the target. Example:
        /// target List&lt;int&gt; and variable x of type int fails IsAssignableFrom, so "x" becomes
        /// "{x}"; a variable of type List&lt;int&gt; keeps "x".
        /// </summary>
        private string GetTextAssumeCollection(string text, Type argumentBaseType)
        {
            var isAssumeCollection = false;

            if (argumentBaseType.IsArray)
            {
                isAssumeCollection = true;
            }
            else if (argumentBaseType.IsGenericType)
            {
                // SingleOrDefault throws if the type implements ICollection<> for more than one
                // element type.
                var iCollectionInterfaceType = argumentBaseType.GetGenericTypeDefinition() == typeof (ICollection<>)
                    ? argumentBaseType
                    : argumentBaseType.GetInterfaces()
                        .SingleOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof (ICollection<>));

                if (iCollectionInterfaceType != null)
                {
                    isAssumeCollection = true;
                }
            }

            if (isAssumeCollection)
            {
                var variableType = VariableManager.GetVariableValueType(text);
                if (!argumentBaseType.IsAssignableFrom(variableType))
                {
                    // The doubled braces in the format string are literal braces around the text;
                    // GetVariableName trims them again when reading an argument back.
                    return string.Format("{{{0}}}", text);
                }
            }

            return text;
        }

        /// <summary>
        /// The getter wraps a stored plain object in a fresh virtual model item on every read; the
        /// setter replaces Content with the argument behind the value.
        /// </summary>
        public object ValueExpression
        {
            get
            {
                if (!(_valueExpression is ModelItem) && _valueExpression != null)
                {
                    return CreateVirtualModelItem(_valueExpression);
                }
                return _valueExpression;
            }
            set
            {
                // Reference comparison: assigning the same instance again does nothing, not even
                // notification.
                if (_valueExpression == value)
                    return;

                if (!(value is ModelItem) && value != null)
                {
                    _valueExpression = CreateVirtualModelItem(value);
                }
                else
                    _valueExpression = value;

                // Setting null leaves Content as an empty list, which is how clearing works. A
                // ModelItem whose current value is not an Argument adds a null entry, which
                // GetExpression treats as no expression.
                if (Content == null)
                {
                    Content = new List<Argument>();
                }
                else
                    Content.Clear();

                // A non-null value must be an Argument or a ModelItem wrapping one.
                if (value != null)
                    Content.Add(value is ModelItem ? ((ModelItem)value).GetCurrentValue() as Argument : (Argument)value);

                RaisePropertyChanged("Content");
                RaisePropertyChanged("ValueExpression");
            }
        }

        public Argument ExpressionArgument
        {
            // First entry or null; throws when Content itself is null.
            get { return Content.FirstOrDefault(); }
        }

        /// <summary>
        /// Builds a detached model item by reflection. It finds the IModelTreeItem interface on the
        /// activity model item's runtime type and reads its ModelTreeManager. It then constructs
        /// another instance of that same type from the manager, the argument's type, the argument
        /// and the activity's parent. Single throws unless the interface and the property are each
        /// found exactly once.
        /// </summary>
        private object CreateVirtualModelItem(object argumentInstance)
        {
            System.Type type = ActivityModelItem.GetType();
            System.Type interfaceType = type.GetInterfaces().Single(a => a.Name == "IModelTreeItem");
            PropertyInfo modelTreeManagerProperty = interfaceType.GetProperties().Single(a => a.Name == "ModelTreeManager");
            object instance = modelTreeManagerProperty.GetValue(ActivityModelItem, null);
            return Activator.CreateInstance(type, instance, argumentInstance.GetType(), argumentInstance, ActivityModelItem.Parent);
        }

        public ModelItem ActivityModelItem
        {
            get { return Request.ActivityModelItem; }
        }

        protected Type PropertyType
        {
            get { return Request.PropertyType; }
        }

        public Type VariableValueType
        {
            // Null in placeholder mode, so expression validation runs without a required result
            // type.
            get { return _isPlaceHolderVariables ? null : PropertyType.GetGenericArguments()[0]; }
        }

        public Visibility AllowCreateNewVariable
        {
            get
            {
                // BaseType must be exactly InArgument or OutArgument, which holds for
                // InArgument<T> and OutArgument<T> but not for InOutArgument<T>; the attribute's
                // AllowCreateNew must also be set.
                return (PropertyType != null
                        && (PropertyType.BaseType == typeof (OutArgument) || PropertyType.BaseType == typeof (InArgument))
                        && EditorArguments.AllowCreateNew)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public ICommand AddVariableCommand
        {
            get { return _addVariableCommand; }
        }

        protected override object LoadDataContext()
        {
            // Cleared in place so the same collection is returned every time.
            _variables.Clear();
            var argumentDirection = Request.EditorArguments.ArgumentDirection;

            if (!_isPlaceHolderVariables)
            {
                // Typed loading is closed over the property's type parameter; placeholder mode
                // loads every variable regardless of type.
                var method = GetType().GetMethod(nameof(LoadDynamicVariables)).MakeGenericMethod(PropertyType.GetGenericArguments()[0]);
                method.Invoke(null, new object[] { ActivityModelItem, _variables, argumentDirection, Request.EditorArguments.DoNotFilterVariablesByType });
            }
            else
            {
                LoadAllDynamicVariables(ActivityModelItem, _variables, argumentDirection);
            }

            // Only the first Content entry is inspected to restore the selection.
            if (!_isPlaceHolderVariables && Content != null && Content.Any())
            {
                var expression = Content[0];

                if (expression != null)
                {
                    var method = GetType().GetMethod(nameof(ChooseVariables)).MakeGenericMethod(PropertyType.GetGenericArguments()[0]);

                    SelectedVariableItem = method.Invoke(null, new object[] {expression.Expression, _variables}) as VariableItem;

                    // Out and InOut arguments stay in variable mode even when no variable matches;
                    // other directions without a match fall to expression mode.
                    if (SelectedVariableItem != null
                        || argumentDirection == ArgumentDirection.Out
                        || argumentDirection == ArgumentDirection.InOut)
                    {
                        Mode = VariableSelectionMode.Variable;
                        if (SelectedVariableItem != null)
                        {
                            // The matching variable is moved to the top of the list.
                            _variables.Move(_variables.IndexOf(SelectedVariableItem), 0);
                        }
                    }
                    else
                    {
                        Mode = VariableSelectionMode.Expression;
                        // The expression comes from the activity property of that name when it
                        // exists; otherwise the argument itself is wrapped in a virtual model
                        // item. The field is set directly, so Content is not rebuilt and no change
                        // is raised here.
                        if (!string.IsNullOrWhiteSpace(Request.PropertyName) && Request.ActivityModelItem.Properties.Any(a => a.Name == Request.PropertyName))
                        {
                            _valueExpression = Request.ActivityModelItem.Properties[Request.PropertyName].Value;
                        }
                        else
                        {
                            _valueExpression = CreateVirtualModelItem(expression);
                        }
                    }
                }
            }
            else
            {
                // Reached in placeholder mode or with no current argument; an empty list forces
                // expression mode, otherwise the mode stays as it was.
                if (!HasVariables)
                {
                    Mode = VariableSelectionMode.Expression;
                }
            }

            return _variables;
        }

        /// <summary>
        /// Resolves the variable an argument refers to by reading the name out of its expression
        /// and looking it up by exact name.
        /// </summary>
        public static VariableItem ChooseVariables<T>(ActivityWithResult expression, ObservableCollection<VariableItem> variables)
        {
            return ChooseVariable<T>(GetVariableName<T>(expression), variables);
        }

        public static string GetVariableName<T>(ActivityWithResult expression)
        {
            // Only VisualBasicReference<T> and VisualBasicValue<T> expressions yield a name; any
            // other expression, or null, gives an empty string. Leading and trailing braces are
            // trimmed, so "{x}" from GetTextAssumeCollection reads back as "x".
            var name = string.Empty;

            if (expression is VisualBasicReference<T>)
            {
                name = ((VisualBasicReference<T>)expression).ExpressionText;
            }

            if (expression is VisualBasicValue<T>)
            {
                name = ((VisualBasicValue<T>)expression).ExpressionText;
            }

            return name.Trim(new [] { '{', '}' });
        }

        public static VariableItem ChooseVariable<T>(string variableName, ObservableCollection<VariableItem> variables)
        {
            // Case-sensitive exact match on Name, null when nothing matches; the type parameter
            // plays no part in the lookup.
            return variables.FirstOrDefault(p => p.Name == variableName);
        }

        public static void LoadDynamicVariables<T>(ModelItem activityModelItem, ObservableCollection<VariableItem> variables, ArgumentDirection? argumentDirection, bool doNotFilterVariablesByType)
        {
            // Builds the allowed variable types: T itself, plus its element type for arrays or its
            // ICollection<> element type for generic collections. E.g. T = string[] gives string[]
            // and string; T = List<int> gives List<int> and int. With filtering turned off the
            // list stays empty.
            var variableTypes = new List<Type>();

            if (doNotFilterVariablesByType == false)
            {
                var type = typeof(T);
                variableTypes.Add(type);
                if (type.IsArray)
                {
                    variableTypes.Add(type.GetElementType());
                }
                else if (type.IsGenericType)
                {
                    var iCollectionInterfaceType = type.GetGenericTypeDefinition() == typeof(ICollection<>)
                        ? type
                        : type.GetInterfaces().SingleOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(ICollection<>));

                    if (iCollectionInterfaceType != null)
                    {
                        variableTypes.Add(iCollectionInterfaceType.GetGenericArguments().Single());
                    }
                }
            }

            // The loading itself is done by ObjectAttributeBrowseObjectViewModel.LoadVariables,
            // which fills the given collection.
            ObjectAttributeBrowseObjectViewModel.LoadVariables(activityModelItem, variables, argumentDirection, variableTypes.ToArray());
        }

        public static void LoadAllDynamicVariables(ModelItem activityModelItem, ObservableCollection<VariableItem> variables, ArgumentDirection? argumentDirection)
        {
            ObjectAttributeBrowseObjectViewModel.LoadVariables(activityModelItem, variables, argumentDirection, (Type)null);
        }

        public VariableItem SelectedVariableItem
        {
            get { return _selectedVariableItem; }
            // Every assignment, even of the same item, rebuilds Content and raises both notices; a
            // non-null item clears IsContentObsolete.
            set
            {
                _selectedVariableItem = value;
                UpdateVariableItem();
                if (_selectedVariableItem != null)
                    IsContentObsolete = false;
                RaisePropertyChanged("SelectedVariableItem");
                RaisePropertyChanged("DataContext");
            }
        }
        /// <summary>
        /// Replaces Content with one argument built from the selected variable's name. With no
        /// selection or no request it only makes sure Content is non-null and keeps any earlier
        /// argument; placeholder mode skips all of this.
        /// </summary>
        private void UpdateVariableItem()
        {
            if (!_isPlaceHolderVariables)
            {
                if (Content == null)
                {
                    Content = new List<Argument>();
                }

                if (Request != null && _selectedVariableItem != null)
                {
                    Content.Clear();

                    var text = _selectedVariableItem.Name;
                    text = GetTextAssumeCollection(text, PropertyType.GetGenericArguments()[0]);

                    var argument = ArgumentEditor.Common.Argument.ArgumentFactoryProvider.CreateArgument(text, PropertyType,
                        PropertyType.GetGenericArguments()[0]);

                    Content.Add(argument);
                }

                RaisePropertyChanged("Content");
            }
        }

        public string VariableType
        {
            get
            {
                if (!_isPlaceHolderVariables)
                {
                    // Shows the formatted type parameter inside the SelectVariablesBrowse resource
                    // text; empty in placeholder mode.
                    var typeName = DataTypeManager.GetFormattedTypeName(PropertyType.GetGenericArguments()[0]);
                    return string.Format(Resources.SelectVariablesBrowse, typeName);
                }
                return string.Empty;
            }
        }

        public ICommand Filter
        {
            get
            {
                if (_filter == null)
                {
                    // Created on first access and reused afterwards.
                    _filter = new DelegateCommand(ExecuteFilterCommand, CanExecuteFilterCommand);
                }
                return _filter;
            }
        }

        public string Description
        {
            get
            {
                // An empty description becomes null.
                return string.IsNullOrEmpty(EditorArguments.Description) ? null : EditorArguments.Description;
            }
        }

        /// <summary>
        /// Filters the default view of DataContext by variable name, without regard to case because
        /// both sides are upper-cased. Two wildcard patterns are combined: the criterion followed
        /// by '*', and the criterion followed by '%' with '_' and '%' as wildcard characters. A
        /// null parameter becomes an empty criterion, leaving just the wildcards. Items that are
        /// not a VariableItem are hidden.
        /// </summary>
        public void ExecuteFilterCommand(object parameter)
        {

            _searchCriteria = (parameter) as String;

            if (_searchCriteria == null)
                _searchCriteria = string.Empty;

            _searchCriteria = _searchCriteria.ToUpper();
            ICollectionView view = CollectionViewSource.GetDefaultView(DataContext);
            view.Filter = delegate (object obj)
            {
                
                var variableItem = obj as VariableItem;
                if (variableItem != null)
                {
                    var builder = new StringMatcherBuilder(
                        new WildcardMatcher(_searchCriteria + "*"),
                        new WildcardMatcher(_searchCriteria + "%", '_', '%'));

                    return builder.IsMatch(variableItem.Name.ToUpper());

                }

                return false;

            };
            // Refresh re-applies the new filter to the items already in the view.
            view.Refresh();
        }

        private bool CanExecuteFilterCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Checks run in order. Placeholder mode, a non-mandatory property, or a mandatory value
        /// marked obsolete by a clear each allow saving at once. Otherwise variable mode needs a
        /// selected variable, and expression mode needs typed text or a value expression, before
        /// the base check decides.
        /// </summary>
        protected override bool OnSaveCanExecute(object obj)
        {
            if (IsPlaceHolderVariables)
                return true;

            if (!EditorArguments.IsMandatory)
                return true;

            if (EditorArguments.IsMandatory && IsContentObsolete)
                return true;

            if (Mode == VariableSelectionMode.Variable && SelectedVariableItem == null)
                return false;

            if (Mode == VariableSelectionMode.Expression && string.IsNullOrWhiteSpace(_expressionText) && ValueExpression == null)
                return false;

            return base.OnSaveCanExecute(obj);
        }

        protected override void OnClearExecute(object obj)
        {
            base.OnClearExecute(obj);
            // After the base clear, setting ValueExpression to null empties Content and raises
            // Content and ValueExpression.
            ValueExpression = null;
        }

        protected override bool OnClearCanExecute(object obj)
        {
            // Can only narrow the base answer: clearing needs something to clear in the current
            // mode.
            var baseCanExecute = base.OnClearCanExecute(obj);
            if (baseCanExecute)
            {
                if (SelectedVariableItem == null && ValueExpression == null)
                    return false;
                if (Mode == VariableSelectionMode.Variable && SelectedVariableItem == null)
                    return false;
                if (Mode == VariableSelectionMode.Expression && (ValueExpression == null))
                    return false;
            }

            return baseCanExecute;
        }

        /// <summary>
        /// Validates the current argument and reports through ErrorMessage; the finally block hands
        /// this view model to the visitor even when a reflective call throws.
        /// </summary>
        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);
            try
            {
                if (Content != null && Content.Any())
                {
                    var expression = Content[0];

                    if (Mode == VariableSelectionMode.Expression)
                    {
                        // Expression mode checks the first argument's expression against
                        // VariableValueType, which is null in placeholder mode.
                        var errorMessage = ActivityExpressionValidator.Validate(ActivityModelItem, VariableValueType, GetExpression());

                        if (!string.IsNullOrWhiteSpace(errorMessage))
                        {
                            ErrorMessage = string.Format("Invalid expression: {0}", errorMessage);
                        }
                    }
                    else
                    {
                        // Variable mode reloads the allowed variables into a fresh local list to
                        // compare with the current selection.
                        ObservableCollection<VariableItem> variables = new ObservableCollection<VariableItem>();

                        if (!_isPlaceHolderVariables)
                        {
                            if (PropertyType.IsGenericType)
                            {
                                var loadDynamicVariablesMethod = GetType().GetMethod(nameof(LoadDynamicVariables)).MakeGenericMethod(PropertyType.GetGenericArguments()[0]);
                                loadDynamicVariablesMethod.Invoke(null, new object[] { ActivityModelItem, variables, Request.EditorArguments.ArgumentDirection, Request.EditorArguments.DoNotFilterVariablesByType });
                                if (expression != null)
                                {
                                    var chooseVariableMethod = GetType().GetMethod(nameof(ChooseVariables)).MakeGenericMethod(PropertyType.GetGenericArguments()[0]);

                                    SelectedVariableItem =
                                        chooseVariableMethod.Invoke(null, new object[] {expression.Expression, _variables}) as
                                            VariableItem;

                                    // A named expression that matches no listed variable is
                                    // reported with VariableIsNotUsed; an empty name reports
                                    // nothing.
                                    if (SelectedVariableItem == null)
                                    {
                                        var getVariableNameMethod = GetType().GetMethod(nameof(GetVariableName)).MakeGenericMethod(PropertyType.GetGenericArguments()[0]);
                                        var name = getVariableNameMethod.Invoke(null, new object[] {expression.Expression}) as string;

                                        if (!string.IsNullOrEmpty(name))
                                        {
                                            ErrorMessage = string.Format(Resources.VariableIsNotUsed, name);
                                        }
                                    }

                                }
                            }
                            else
                            {
                                ErrorMessage = string.Format("Property {0} is not a Generic type", Request.PropertyName);
                            }

                        }
                        else
                        {
                            LoadAllDynamicVariables(ActivityModelItem, variables, Request.EditorArguments.ArgumentDirection);
                        }

                        // A selection missing from the freshly loaded list is reported and
                        // cleared; clearing it leaves the argument in Content.
                        if (SelectedVariableItem != null && variables.Contains(SelectedVariableItem) == false)
                        {
                            ErrorMessage = string.Format(Resources.VariableIsInvalide, SelectedVariableItem.Name);
                            SelectedVariableItem = null;
                        }
                    }
                }
                
            }
            finally
            {
                errorMessageVisitor.Accept(this);
            }
        }

        /// <summary>
        /// Used by IsExpressionValid; a null or blank result means the expression passed.
        /// </summary>
        private string TryGetExpressionError()
        {
            var expression = GetExpression();
            return ActivityExpressionValidator.Validate(ActivityModelItem, VariableValueType, expression);
        }

        /// <summary>
        /// Null when Content is null, empty, or starts with a null entry.
        /// </summary>
        private ActivityWithResult GetExpression()
        {
            if (Content == null || Content.Count <= 0)
                return null;

            var arg = Content.First();

            if (arg == null)
                return null;
            return arg.Expression;
        }

        private bool IsExpressionValid
        {
            get
            {
                return string.IsNullOrWhiteSpace(TryGetExpressionError());
            }
        }

        protected override void SelectItemCommandExecute(object obj)
        {
            // Picking an item saves at once through the inherited SaveCommand.
            SaveCommand.Execute(this);
        }

        protected override void ClearSelectedObjectsCollection()
        {
            // Content becomes null and is marked obsolete, which OnSaveCanExecute treats as
            // savable for mandatory properties.
            SelectedVariableItem = null;
            Content = null;
            IsContentObsolete = true;
        }

        private readonly ICommand _selectVariableMethodModeCommand;
        private VariableSelectionMode _mode;

        public ICommand SelectVariableMethodModeCommand
        {
            get { return _selectVariableMethodModeCommand; }
        }

        private void SelectVariableMethodModeCommandExecute(object arg)
        {
            // Only a VariableMethodMode parameter is acted on; other values are ignored.
            if (arg is VariableMethodMode)
            {
                OnVariableMethodModeObjectMode((VariableMethodMode)arg);
            }
        }

        /// <summary>
        /// Rebuilds Content for the chosen mode without changing Mode: variable mode uses the
        /// selected variable, and expression mode uses the last typed text, which does nothing when
        /// that text is empty.
        /// </summary>
        protected virtual void OnVariableMethodModeObjectMode(VariableMethodMode mode)
        {
            switch (mode)
            {
                case VariableMethodMode.Variable:
                    UpdateVariableItem();
                    RaisePropertyChanged("SelectedVariableItem");
                    RaisePropertyChanged("DataContext");
                    break;
                case VariableMethodMode.Expression:
                    UpdateExpression(_expressionText);
                    break;
            }
        }

        public VariableSelectionMode Mode
        {
            get { return _mode; }
            set
            {
                // Notifies only on an actual change.
                if (_mode == value)
                    return;

                _mode = value;
                RaisePropertyChanged("Mode");
            }
        }

        public bool IsInArgument
        {
            // True only when the property type derives directly from InArgument, as InArgument<T>
            // does.
            get { return PropertyType != null && PropertyType.BaseType == typeof(InArgument); }
        }

        public Visibility InArgumentVisibility
        {
            get { return IsInArgument ? Visibility.Visible : Visibility.Collapsed; }
        }
    }
}
