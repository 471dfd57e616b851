/*
 * View model for one parameter row, holding its name, value type, bound variable or expression
 * text, and optional object references, and keeping them consistent as the user edits. Setting
 * Name narrows the type to the owner's allowed types for that name. Setting Type rebuilds the
 * variable choice list. Setting Variable may create a new workflow variable or infer the type from
 * an existing one. A command opens a modal browse dialog, for object references or for a variable
 * or expression, and writes the result back. Static helpers convert rows to and from
 * ObjectExpressionParameter lists and copy rows to another owner.
 */
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseObjects;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Utility;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using Valnonex.WPF.Controls.Commands;
using System.Activities;
using Microsoft.VisualBasic.Activities;
using System.Windows.Markup;
using System.Linq;
using System;
using System.Windows.Input;
using System.Activities.Presentation;
using System.Activities.Expressions;
using System.Activities.Presentation.Hosting;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters
{
    /// <summary>
    /// Most members need a non-null OwnerViewModel. ParameterTypes returns null without one, while
    /// variable loading, validation and the browse command call into it directly.
    /// </summary>
    public class Parameter : ViewModelBase
    {
        /// <summary>
        /// Sentinel entry listed at the end of the variable choices. Picking it in the Variable
        /// setter starts creating a new variable instead of storing this text.
        /// </summary>
        static readonly string AddVariableItem = Resources.CreateNewVariable;

        private string _name;
        private VariableTypeItem _type;
        /// <summary>
        /// True only while InsertVariable changes the list, so any Variable assignment arriving
        /// during that insertion is ignored.
        /// </summary>
        private bool _ignoreVariableSetter;
        /// <summary>
        /// Choice list layout: a leading null entry, then the matching variable names sorted
        /// case-insensitively, then, only when a type is known, an empty separator and the
        /// AddVariableItem sentinel.
        /// </summary>
        private readonly ObservableCollection<string> _variables = new ObservableCollection<string>();
        private bool _isExpression;
        private string _variable;
        private List<ObjectReference> _objectReferences;

        public Parameter(IParameterOwnerViewModel ownerViewModel, bool isExpression)
        {
            OwnerViewModel = ownerViewModel;
            _name = string.Empty;
            _isExpression = isExpression;
            
            EditVariableNameCommand = new DelegateCommand(OnEditVariableName);
        }

 
        public ICommand EditVariableNameCommand { get; }

        public string Name
        {
            get => _name;
            set
            {
                if (_name == value)
                {
                    return;
                }
                // The equality check above compares the untrimmed input with the trimmed stored
                // value, so assigning " a " twice raises the change both times although _name
                // stays "a".
                _name = value?.Trim();
                // Type and Variable are revised and notified before Name's own notification.
                ConfigureTypeByName();
                RaisePropertyChanged(nameof(Name));

            }
        }

        /// <summary>
        /// Keeps the current type while the name's allowed types still contain it (VariableTypeItem
        /// defines no Equals, so this is a reference match). Otherwise it picks the only allowed
        /// type when there is exactly one, else null, and clears the variable. Example: allowed
        /// [Int32] with current String gives Int32; allowed [Int32, String] gives null. Fields are
        /// written directly, so the Type setter's LoadVariables does not run here. An empty name
        /// changes nothing.
        /// </summary>
        private void ConfigureTypeByName()
        {

            if(string.IsNullOrEmpty(Name))
            {
                return;
            }

            var parameterTypes = ParameterTypes;

            if (parameterTypes != null && parameterTypes.Contains(_type))
            {
                return;
            }

            _type = parameterTypes != null && parameterTypes.Count == 1 ? parameterTypes.First() : null;
            _variable = null;

            RaisePropertyChanged(nameof(Type));
            RaisePropertyChanged(nameof(Variable));
        }

        public VariableTypeItem Type
        {
            get => _type;
            set
            {
                if (_type == value)
                {
                    return;
                }

                _type = value;
                RaisePropertyChanged(nameof(Type));

                // Reloads the choices for the new type after notifying. LoadVariables may also
                // clear a plain Variable that is no longer listed.
                LoadVariables();
            }
        }

        public bool IsExpression
        {
            get => _isExpression;
            set
            {
                if (_isExpression == value)
                {
                    return;
                }
                _isExpression = value;
                RaisePropertyChanged(nameof(IsExpression));
            }
        }

        public string Variable
        {
            get => _variable;
            set
            {
                if (_variable == value || _ignoreVariableSetter)
                {
                    return;
                }

                // The sentinel is listed only when a type is set, so Type is read here without a
                // null check.
                if (value == AddVariableItem)
                {
                    var variableName = string.Empty;
                    if (OwnerViewModel.GetNewVariable != null)
                    {
                        variableName = OwnerViewModel.GetNewVariable();
                    }

                    if (!string.IsNullOrEmpty(variableName))
                    {
                        // Creates the variable through the owner using the workflow type mapped
                        // from the current value type.
                        var variable = OwnerViewModel.VariableManager.CreateNewVariable(variableName, OwnerViewModel.WorkflowModelManager.GetVariableType(Type.VariableValueType));
                        if (variable == null)
                        {
                            // Creation returned nothing, so the selection becomes empty instead of
                            // holding the sentinel text.
                            _variable = string.Empty;
                        }
                        else
                        {
                            // The new name is stored first and then inserted into the list at its
                            // sorted position, with the setter guard raised so the insertion
                            // cannot re-enter.
                            _variable = variableName;
                            _ignoreVariableSetter = true;
                            InsertVariable(variableName);
                            _ignoreVariableSetter = false;
                        }
                    }
                    else
                    {
                        // No name was given, so _variable keeps its old value. A further
                        // notification is queued at ContextIdle priority so it runs after pending
                        // dispatcher work.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => RaisePropertyChanged(nameof(Expression))), System.Windows.Threading.DispatcherPriority.ContextIdle);
                    }
                }
                else
                {
                    _variable = value;

                    // For a plain variable with no known type, the type is inferred from the named
                    // variable. If it is found, AdjustType picks the first allowed type matching
                    // its value type. If it is not found, the name is dropped. Expression text is
                    // stored without these checks.
                    if (!IsExpression)
                    {
                        if (!string.IsNullOrEmpty(_variable) &&  (Type == null || Type.VariableValueType == null))
                        {
                            var allVariables = OwnerViewModel.GetVariables(null);
                            if (allVariables.TryGetValue(_variable, out var v))
                            {
                                var valueType = v.GetValueType();
                                AdjustType(valueType);
                            }
                            else
                            {
                                _variable = null;
                            }
                        }
                    }
                }

                // Raised on every path past the guard, including failed or cancelled creation, so
                // bound controls reread the current value.
                RaisePropertyChanged(nameof(Variable));
            }
        } 

        public List<ObjectReference> ObjectReferences
        {
            get => _objectReferences;
            set
            {
                if (_objectReferences == value)
                {
                    return;
                }


                _objectReferences = value;
                RaisePropertyChanged(nameof(ObjectReferences));
            }
        }

        /// <summary>
        /// Filled lazily when empty. After a load the list holds at least the null entry, so later
        /// reads do not reload it; only Type changes do.
        /// </summary>
        public ObservableCollection<string> Variables
        {
            get
            {
                if (_variables.Count == 0)
                {
                    LoadVariables();
                }
                return _variables;
            }
        }

        public IParameterOwnerViewModel OwnerViewModel { get; }

        public IList<VariableTypeItem> ParameterTypes
        {
            get
            {
                if (OwnerViewModel == null)
                {
                    return null;
                }

                // Allowed types are looked up by the current Name, so each name can have its own
                // set, or null.
                return OwnerViewModel.ParameterTypesProvider.GetTypes(Name);
            }
        }
        
        /// <summary>
        /// Sets Type, through its setter and so with a list reload, to the first allowed type whose
        /// value type matches under WorkflowVariableManager.TypeMatches, or to null when none
        /// match. It expects ParameterTypes to be non-null.
        /// </summary>
        public void AdjustType(Type variableValueType)
        {
            Type = ParameterTypes.FirstOrDefault(item =>
                item.VariableValueType != null && WorkflowVariableManager.TypeMatches(item.VariableValueType, variableValueType));
        }

        /// <summary>
        /// Copies each row field by field into a new ObjectExpressionParameter. The object
        /// references list is passed by reference.
        /// </summary>
        public static List<ObjectExpressionParameter> GetObjectExpressionParameters(IEnumerable<Parameter> parameters)
        {
            var objectExpressionParameters = new List<ObjectExpressionParameter>();

            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    objectExpressionParameters.Add(new ObjectExpressionParameter()
                    { 
                        Name = parameter.Name, 
                        VariableName = parameter.Variable, 
                        VariableType = parameter.Type,
                        IsExpression = parameter.IsExpression,
                        ObjectReference = parameter.ObjectReferences
                    });
                }

            }

            // Null or empty input yields null rather than an empty list.
            return objectExpressionParameters.Any() ? objectExpressionParameters : null;
        }

        /// <summary>
        /// Replaces the target's contents with rows rebuilt from the stored parameters. A null
        /// source leaves the target empty; a null target is left untouched.
        /// </summary>
        public static void PopulateParameters(IList<Parameter> parameters, IList<ObjectExpressionParameter> expressionParameters, IParameterOwnerViewModel ownerViewModel)
        {
            if (parameters == null)
                return;

            parameters.Clear();
            
            if (expressionParameters == null)
            {
                return;
            }

            foreach (var objectExpressionParameter in expressionParameters)
            {
                var variableModel = CreateFromObjectExpressionParameter(objectExpressionParameter, ownerViewModel);
                if (variableModel.Type != null)
                {
                    // For plain rows the Type comes from the allowed types chosen when Name was
                    // set, so its VariableValueType is overwritten with the stored type, which may
                    // be null.
                    variableModel.Type.VariableValueType = objectExpressionParameter.VariableType;
                }
                parameters.Add(variableModel);
            }
        }

        /// <summary>
        /// Reports only the first problem found, in this order: empty name, missing type, empty or
        /// blank variable, and for non-expressions a variable that is unknown or of another type.
        /// Rows with any object references pass once name and type are set. The finally block hands
        /// the row to the visitor on every path, including that early return.
        /// </summary>
        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);

            try
            {
                if (string.IsNullOrEmpty(Name))
                {
                    ErrorMessage = Resources.NameIsEmptyMessage;
                }

                else if (Type == null || Type.VariableValueType == null)
                {
                    ErrorMessage = Resources.TypeIsEmptyMessage;
                }

                else if (ObjectReferences?.Any() == true)
                {
                    return;
                }

                else if ((string.IsNullOrEmpty(Variable) || string.IsNullOrEmpty(Variable.Trim())))
                {
                    ErrorMessage = Resources.VariableIsEmptyMessage;
                }

                else if(!this.IsExpression)
                {

                    // GetVariables(null) is checked before the typed lookup, so a name found there
                    // but not among variables of the selected type gets the mismatch message
                    // instead of the not-found one.
                    if (!OwnerViewModel.GetVariables(null).ContainsKey(this.Variable))
                    {
                        ErrorMessage = string.Format(Resources.VariableNotFoundMessage, Variable);
                    }
                    else if (!OwnerViewModel.GetVariables(Type.VariableValueType).ContainsKey(this.Variable))
                    {
                        ErrorMessage = string.Format(Resources.VariableTypeAndSelectedTypeMismatch, Type.VariableValueType);
                    }
                }
            }
            finally
            { 
                errorMessageVisitor.Accept(this);
            }
        }

        /// <summary>
        /// Rebuilds the list in the layout described at _variables. Example: type Int32 with
        /// variables "b" and "A" gives [null, "A", "b", "", sentinel]. Without a type, names come
        /// from GetVariables(null) and no separator or sentinel is added. A stored plain variable
        /// no longer listed is cleared through the Variable setter.
        /// </summary>
        private void LoadVariables()
        {
            var variableValueType = Type == null ? (Type)null : Type.VariableValueType;
            _variables.Clear();
            // The leading null entry stands for no variable, and InsertVariable starts its search
            // after it.
            _variables.Add((string)null);

            foreach (var item in OwnerViewModel.GetVariables(variableValueType).Keys.OrderBy(item => item.ToLower()))
            {
                _variables.Add(item);
            }

            if (variableValueType != null)
            {
                _variables.Add(string.Empty);
                _variables.Add(AddVariableItem);
            }

            if (!IsExpression && !string.IsNullOrEmpty(Variable) && !_variables.Contains(Variable))
            {
                Variable = null;
            }
        }

        /// <summary>
        /// Inserts before the separator and sentinel, after the leading null entry, at the first
        /// entry that sorts case-insensitively after the name.
        /// </summary>
        private void InsertVariable(string variableName)
        {
            var index = -1;
            // The bound Count - 2 skips the separator and sentinel, which are present whenever a
            // variable can be created. Example: with [null, "A", "c", "", sentinel] and "B", the
            // loop stops at "c" and inserts at index 2; with "z" nothing sorts after it, so it
            // goes to index 3, just before the separator.
            for (var i = 1; i < _variables.Count - 2; i++)
            {
                if (string.Compare(_variables[i].ToLower(), variableName.ToLower()) <= 0)
                {
                    continue;
                }

                index = i;
                break;
            }

            if (index == -1)
            {
                index = _variables.Count - 2;
            }

            _variables.Insert(index, variableName);
        }

        /// <summary>
        /// Requires a name and a type with both a display name and a value type, showing a message
        /// for whichever is missing. It then opens the object-reference dialog for ObjectReference
        /// types and the variable or expression dialog for all others.
        /// </summary>
        private void OnEditVariableName(object param)
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                if (string.IsNullOrWhiteSpace(Type?.DisplayName) || Type.VariableValueType == null)
                {
                    MessageBox.Show("Parameter attributes Name and Type are empty.");
                }
                else
                {
                    MessageBox.Show("Parameter attribute Name is empty.");
                }

                return;
            }

            if (string.IsNullOrWhiteSpace(Type?.DisplayName) || Type.VariableValueType == null)
            {
                MessageBox.Show("Parameter attribute Type is empty.");
                return;
            }

            if (Type.VariableValueType == typeof(ObjectReference))
            {
                // Multi-select of related objects only, with static values, variables and
                // expressions turned off.
                var objectAttributeEditorArguments = new RelatedObjectEditorArgumentsAttribute
                {
                    MultiSelect = true,
                    AllowStatic = false,
                    AllowVariable = false,
                    AllowExpression = false,
                    TargetCIEqualsToBaseCI = true
                };

                var browseObjectWindow = CreateBrowseWindow(ObjectReferences, objectAttributeEditorArguments, Name, OwnerViewModel.ActivityModelItem, IsReadOnly);
                browseObjectWindow.Title = Resources.RelatedObjectBrowseTitle;

                SetOwnerWindow(OwnerViewModel.ActivityModelItem, browseObjectWindow);

                // On OK, an empty selection is stored as null rather than an empty list, matching
                // the null-or-empty checks in OnValidate.
                if (browseObjectWindow.ShowDialog() == true)
                {
                    List<ObjectReference> objectReferences = null;
                    
                    if(browseObjectWindow.ViewModel.DynamicContent.Content?.Any() == true)
                    {
                        objectReferences = browseObjectWindow.ViewModel.DynamicContent.Content.ToList();
                    }

                    ObjectReferences = objectReferences;
                }

                // The dialog's view model links are cleared after it closes, whether or not it was
                // accepted.
                if(browseObjectWindow.ViewModel.DynamicContent is DynamicBrowseObjectViewModel viewModel)
                {
                    viewModel.WhereExpression = null;
                }

                browseObjectWindow.ViewModel.DynamicContent = null;
                browseObjectWindow.ViewModel = null;
            }
            else
            {
                Argument argument = null;

                var objectAttributeEditorArguments = new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In);

                // An In argument of the selected type supplies the runtime argument type for the
                // dialog, and it also carries the current value when there is one.
                var createArgument = Argument.Create(Type.VariableValueType, ArgumentDirection.In);
                var createArgumentCurrentValueType = createArgument.GetType();

                if (!string.IsNullOrWhiteSpace(Variable))
                {
                    // The current Variable text becomes a VisualBasicValue<T> of the selected type
                    // and is set as the argument's expression, so the dialog opens with it.
                    var constructObjectType = typeof(VisualBasicValue<>);
                    var vbGenerictype = constructObjectType.MakeGenericType(Type.VariableValueType);

                    var instanceOfIVarListRequest = (ActivityWithResult)Activator.CreateInstance(vbGenerictype, Variable);
                    createArgument.Expression = instanceOfIVarListRequest;

                    argument = createArgument;
                }

                var browseObjectWindow = CreateBrowseWindow(argument, createArgumentCurrentValueType, objectAttributeEditorArguments, OwnerViewModel.ActivityModelItem);
                browseObjectWindow.Title = Resources.VariablesBrowseTitle;
                SetOwnerWindow(OwnerViewModel.ActivityModelItem, browseObjectWindow);

                // Cancelling leaves every field unchanged, including ObjectReferences.
                if (browseObjectWindow.ShowDialog() != true)
                {
                    return;
                } 
                

                // In variable mode the chosen name is stored, or null when nothing is selected,
                // and IsExpression is left as it was.
                if (browseObjectWindow.ViewModel.Mode == VariableSelectionMode.Variable)
                {
                    Variable = browseObjectWindow.ViewModel.SelectedVariableItem?.Name;
                }
                else
                {
                    var expressionArgument = browseObjectWindow.ViewModel.ExpressionArgument;
                    if (expressionArgument != null)
                    {
                        // Expression mode serializes the expression with its XAML value serializer
                        // and removes every square bracket. For example, "[x + 1]" becomes "x +
                        // 1". String literals are then wrapped in double quotes.
                        var serializer = ValueSerializer.GetSerializerFor(expressionArgument.Expression.GetType());
                        var expressionSerialized = serializer.ConvertToString(expressionArgument.Expression, null);
                        var expression = expressionSerialized.Replace("[", string.Empty).Replace("]", string.Empty);
                        
                        if (expressionArgument.Expression is Literal<string>)
                        {
                            expression = "\"" + expression + "\"";
                        }

                        Variable = expression;
                    }
                    else
                    {
                        Variable = null;
                    }
                    // Set after Variable is assigned, so the Variable setter still sees the
                    // previous IsExpression value.
                    IsExpression = true;
                }


                // Any accepted variable or expression result clears object references, so the row
                // holds one kind of value.
                ObjectReferences = null;
            }
        }

        private static BrowseVariables CreateBrowseWindow(Argument argument, Type argumentType, VariablesEditorArgumentsAttribute objectAttributeEditorArguments, ModelItem activityModelItem, bool isReadOnly = false)
        {
            // With no argument the request carries no initial content; otherwise it carries that
            // single preloaded argument.
            var request =
                argument == null
                    ? new PropertyTypeContentRequest<VariablesEditorArgumentsAttribute, Argument>(objectAttributeEditorArguments, false, activityModelItem, string.Empty, string.Empty, argumentType, isReadOnly)
                    : new PropertyTypeContentRequest<VariablesEditorArgumentsAttribute, Argument>(new List<Argument> { argument }, objectAttributeEditorArguments, false, activityModelItem, string.Empty, string.Empty, argumentType, isReadOnly);

            var viewModel = new VariablesBrowseObjectViewModel(request, false);
            var browseObjectWindow = new BrowseVariables(viewModel);

            return browseObjectWindow;
        }

        private static BrowseObjectReference CreateBrowseWindow(List<ObjectReference> objectReferences, RelatedObjectEditorArgumentsAttribute relatedObjectEditorArguments, string parameterName, ModelItem activityModelItem, bool isReadOnly)
        {
            var request =
                   new PropertyNameContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference>(null, relatedObjectEditorArguments, true, activityModelItem, parameterName, parameterName, isReadOnly);

            // Existing references become the request's content so the dialog opens with them.
            if (objectReferences != null)
            {
                request.Content = objectReferences;
            }

            var viewModel = new BrowseObjectReferenceViewModel(request);
            var browseObjectWindow = new BrowseObjectReference(viewModel);

            return browseObjectWindow;
        }


        /// <summary>
        /// Asks the designer's WindowHelperService, when present, to set the owner. Then Owner is
        /// assigned the window returned by GetActiveWindow; that assignment runs last.
        /// </summary>
        public static void SetOwnerWindow(ModelItem activityModelItem, Window window)
        {
            var workflowModelManager = new WorkflowModelManager();
            var editingContext = workflowModelManager.GetEditingContext(activityModelItem);

            var designerView = editingContext.Services.GetService<DesignerView>();
            var windowHelperService = editingContext.Services.GetService<WindowHelperService>();

            windowHelperService?.TrySetWindowOwner(designerView, window);

            var parent = Application.Current.GetActiveWindow();
            window.Owner = parent;
        }

        /// <summary>
        /// Copies a row for another owner. Name is set first, which chooses a type from that name's
        /// allowed types. The source Type replaces it only for expressions or rows with object
        /// references, whose list is shared with the source. Variable is set last so the setter's
        /// inference sees the final Type.
        /// </summary>
        public static Parameter CreateFromParameter(Parameter sourceParameter, IParameterOwnerViewModel ownerViewModel)
        {
            if(sourceParameter == null)
            {
                throw new ArgumentNullException(nameof(sourceParameter));
            }

            if(ownerViewModel == null)
            {
                throw new ArgumentNullException(nameof(ownerViewModel));
            }

            var parameter = new Parameter(ownerViewModel, sourceParameter.IsExpression)
            {
                Name = sourceParameter.Name,
            };

            if (sourceParameter.IsExpression)
            {
                parameter.Type = sourceParameter.Type;
            }

            if (sourceParameter.ObjectReferences != null)
            {
                parameter.ObjectReferences = sourceParameter.ObjectReferences;
                parameter.Type = sourceParameter.Type;
            }

            parameter.Variable = sourceParameter.Variable;
            return parameter;
        }

        /// <summary>
        /// Rebuilds a row from stored data in the same order as CreateFromParameter. An expression
        /// row with an empty name becomes a plain row, after its stored type has been set.
        /// </summary>
        public static Parameter CreateFromObjectExpressionParameter(ObjectExpressionParameter sourceParameter, IParameterOwnerViewModel ownerViewModel)
        {
            if(sourceParameter == null)
            {
                throw new ArgumentNullException(nameof(sourceParameter));
            }

            if(ownerViewModel == null)
            {
                throw new ArgumentNullException(nameof(ownerViewModel));
            }

            var parameter = new Parameter(ownerViewModel, sourceParameter.IsExpression)
            {
                Name = sourceParameter.Name,
            };

            if (sourceParameter.IsExpression)
            {
                parameter.Type = sourceParameter.VariableType;
                if(string.IsNullOrEmpty(parameter.Name))
                {
                    parameter.IsExpression = false;
                }
            }

            if (sourceParameter.ObjectReference != null)
            {
                parameter.ObjectReferences = sourceParameter.ObjectReference;
                parameter.Type = sourceParameter.VariableType;
            }

            parameter.Variable = sourceParameter.VariableName;
            return parameter;
        }
    }
}
