/*
 * Builds one ObjectAttributeReference from an attribute expression and lets the user choose the
 * output variable that receives its value. A mode command swaps DynamicContent between a schema
 * tree and a free-text ASQL editor. A tree pick, or typed text accepted by
 * ValidateEnteredExpression, sets CurrentExpression and a result type. InitObjectAttribute then
 * rebuilds Content from both values and reloads data. LoadDataContext refills Variables with Out
 * variables of that type and reselects the stored name. OnValidate reports the first problem among
 * expression, reference, variable name and variable existence.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;
using Valnonex.WPF.Controls.Commands;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject
{
    /// <summary>
    /// Picks one attribute expression of a data definition, by browsing the schema or by typing
    /// ASQL, together with the output variable that receives the value. The result is a single
    /// ObjectAttributeReference whose result type follows the chosen attribute.
    /// </summary>
    public class ObjectAttributeBrowseObjectViewModel : ArgumentContentViewModel<ObjectAttributeEditorArgumentsAttribute, ObjectAttributeReference>
    {
        private readonly ICommand _selectObjectModeCommand;
        private readonly ICommand _addVariableCommand;
        private readonly ObservableCollection<VariableItem> _variables = new ObservableCollection<VariableItem>();
        private readonly PropertyNameContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference> _propertyNameContentRequest;
        private readonly ModelItemArgumentContentRequest<ObjectAttributeEditorArgumentsAttribute, ObjectAttributeReference> _request;
        private AttributeSelectionType _attributeSelectionType;
        private ContentViewModel<ObjectReference> _dynamicContent;
        private VariableItem _selectedVariableItem;
        private string _currentExpression;

        public ObjectAttributeBrowseObjectViewModel(ModelItemArgumentContentRequest<ObjectAttributeEditorArgumentsAttribute, ObjectAttributeReference> modelItemArgumentContentRequest,
                                                    PropertyNameContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference> propertyNameContentRequest)
            : base(modelItemArgumentContentRequest)
        {
            _request = modelItemArgumentContentRequest;
            _propertyNameContentRequest = propertyNameContentRequest;
            // The command parameter must be an AttributeSelectionType, because the cast throws on
            // anything else. Each switch builds a new child view model, so whatever the previous
            // one held is dropped.
            _selectObjectModeCommand = new DelegateCommand(obj => { _attributeSelectionType = (AttributeSelectionType)obj; AssignDynamicContent(); });
            _addVariableCommand = new DelegateCommand(AddVariableCommandExecute, obj => CanCreateVariable);
            // The first child is built from the field's default AttributeSelectionType value.
            AssignDynamicContent();
        }

        public ModelItem ActivityModelItem => _request.ActivityModelItem;

        public ICommand SelectObjectModeCommand => _selectObjectModeCommand;

        public ICommand AddVariableCommand => _addVariableCommand;

        public ObservableCollection<VariableItem> Variables => _variables;

        public ContentViewModel<ObjectReference> DynamicContent
        {
            get => _dynamicContent;
            private set
            {
                _dynamicContent = value;
                RaisePropertyChanged(() => DynamicContent);
            }
        }

        public string CurrentExpression
        {
            get => _currentExpression;
            set
            {
                _currentExpression = value;
                RaisePropertyChanged(() => CurrentExpression);
            }
        }

        /// <summary>
        /// ObjectAttribute reads only the first entry. A null or empty Content means no attribute
        /// has been resolved yet.
        /// </summary>
        public ObjectAttributeReference ObjectAttribute => Content != null && Content.Any() ? Content[0] : null;

        public VariableItem SelectedVariableItem
        {
            get => _selectedVariableItem;
            set
            {
                _selectedVariableItem = value;
                // A null selection leaves the stored variable name unchanged.
                if (_selectedVariableItem != null && ObjectAttribute != null)
                    ObjectAttribute.ResultVariableName = _selectedVariableItem.Name;
                RaisePropertyChanged(() => SelectedVariableItem);
            }
        }

        public Type VariableValueType => ObjectAttribute?.ResultType;

        /// <summary>
        /// Creating a variable needs a known result type, so the command stays disabled until an
        /// expression has been resolved to a type.
        /// </summary>
        public bool CanCreateVariable => !IsReadOnly && VariableValueType != null;

        /// <summary>
        /// Offers the output variables that can take the result type.
        /// </summary>
        protected override object LoadDataContext()
        {
            // The list is cleared first so that it offers only variables valid for the current
            // type. With no type or no activity, it stays empty.
            _variables.Clear();
            if (ActivityModelItem != null && VariableValueType != null)
                LoadVariables(ActivityModelItem, _variables, ArgumentDirection.Out, VariableValueType);

            var resultVariableName = ObjectAttribute?.ResultVariableName;
            // This assigns the field rather than the property, so the reference's
            // ResultVariableName is not overwritten. If the stored name is not offered, the
            // selection becomes null and the name stays.
            _selectedVariableItem = _variables.FirstOrDefault(v => v.Name == resultVariableName);
            RaisePropertyChanged(() => SelectedVariableItem);
            return _variables;
        }

        /// <summary>
        /// Fills the list with the workflow's variables and arguments of the given direction whose
        /// type matches one of the given types; with no type (or a null one) every variable is
        /// offered. Names are listed in order.
        /// </summary>
        public static void LoadVariables(ModelItem activityModelItem, ObservableCollection<VariableItem> variables, ArgumentDirection? argumentDirection, params Type[] variableTypes)
        {
            var manager = new WorkflowVariableManager(activityModelItem);
            // A null array, or one holding only nulls, becomes a single null type, which means no
            // type filter. Otherwise null entries are dropped, e.g. (null, typeof(int)) becomes
            // [int].
            var types = variableTypes == null || variableTypes.All(t => t == null) ? new Type[] { null } : variableTypes.Where(t => t != null).ToArray();
            // Keying by name merges the results of several type queries, so a name found for two
            // types is listed once. The ReferenceItem from the later query wins.
            var found = new Dictionary<string, ReferenceItem>();
            foreach (var type in types)
                foreach (var pair in manager.GetVariables(argumentDirection, type, false))
                    found[pair.Key] = pair.Value;

            foreach (var pair in found.OrderBy(p => p.Key))
            {
                // Names already in the target list are skipped, so a prefilled list only gains new
                // entries.
                if (variables.All(v => v.Name != pair.Key))
                    variables.Add(new VariableItem { Name = pair.Key, ReferenceItem = pair.Value });
            }
        }

        private void AddVariableCommandExecute(object arg)
        {
            // The parameter is expected to be the new variable's name. A non-string or empty value
            // does nothing.
            var variableName = arg as string;
            if (string.IsNullOrEmpty(variableName))
                return;

            // The data is reloaded so the new variable can be found before it is selected.
            // Selecting it writes its name into the reference. If the name is not offered, the
            // selection becomes null and the stored name is kept.
            LoadData();
            SelectedVariableItem = _variables.FirstOrDefault(p => p.Name == variableName);
        }

        private void AssignDynamicContent()
        {
            // The child request reuses the editor arguments and activity of the property-name
            // request. It asks for a single value and carries this view's read-only flag.
            var request = new ModelItemArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference>(
                _propertyNameContentRequest.EditorArguments, false, _propertyNameContentRequest.ActivityModelItem, IsReadOnly);

            switch (_attributeSelectionType)
            {
                case AttributeSelectionType.SchemaBrowser:
                    var dynamicBrowseObjectViewModel = new DynamicBrowseObjectViewModel(request);
                    dynamicBrowseObjectViewModel.SelectedItemChanged += OnSchemaItemSelected;
                    DynamicContent = dynamicBrowseObjectViewModel;
                    break;
                case AttributeSelectionType.Asql:
                    // The text box is seeded with the current expression, so switching modes keeps
                    // the choice. This assignment runs before the handler is attached, so it does
                    // not clear the reference.
                    var textBrowseObjectViewModel = new TextBrowseObjectViewModel(request, ValidateEnteredExpression) { SelectedValue = CurrentExpression };
                    // Any edit clears the reference. It is rebuilt only when
                    // ValidateEnteredExpression accepts the text, which runs when the child's save
                    // availability is queried.
                    textBrowseObjectViewModel.SelectedValueChanged += text => InitObjectAttribute(null);
                    DynamicContent = textBrowseObjectViewModel;
                    break;
            }

            // Nothing is loaded when neither case matched.
            DynamicContent?.LoadData();
        }

        /// <summary>
        /// A typed expression is accepted when the schema validates it as exactly one column; the
        /// column's data type becomes the result type.
        /// </summary>
        internal bool ValidateEnteredExpression(string expression)
        {
            // The expression is wrapped as an aliased column, e.g. "Name" becomes "Name as
            // TestColumn". The schema service then checks it as one select column of the base data
            // definition.
            var validation = SchemaMetadataClient.ValidateColumn(EditorArguments.BaseCI, string.Format("{0} as TestColumn", expression));
            // When the service call itself is not valid, the method returns false and leaves the
            // current reference and error message as they are.
            if (!validation.IsValid)
                return false;

            if (!validation.Result.IsValid)
            {
                InitObjectAttribute(null);
                SetError(validation.Result.ErrorMessage);
                return false;
            }

            // For example, "A, B" yields two columns and is rejected with a message. The existing
            // reference is left in place.
            if (validation.Result.Columns.Length != 1)
            {
                SetError(Resources.AsqlExpressionContainsMultipleColumns);
                return false;
            }

            CurrentExpression = expression;
            // The column's schema data type is mapped to a general .NET type, which then filters
            // the offered variables.
            InitObjectAttribute(DataTypeManager.Instance.GetGeneralType(validation.Result.Columns[0].DataType));
            return true;
        }

        private void OnSchemaItemSelected(TreeViewItemViewModel item)
        {
            // Tree nodes that do not carry an expression are ignored.
            if (!(item is IDynamicTreeViewItemViewModel dynamicItem))
                return;

            Type attributeType;
            // Each node kind decides the type. An attribute maps its schema datatype, a relation
            // attribute yields Guid, and a display expression yields string. Any other dynamic
            // node leaves the expression and reference unchanged.
            if (dynamicItem is AttributeViewModel attributeViewModel)
                attributeType = DataTypeManager.Instance.GetGeneralType(attributeViewModel.Attribute.Datatype);
            else if (dynamicItem is RelationAttributeViewModel)
                attributeType = typeof(Guid);
            else if (dynamicItem is DisplayExpressionTreeViewItem)
                attributeType = typeof(string);
            else
                return;

            CurrentExpression = dynamicItem.Expression;
            InitObjectAttribute(attributeType);
        }

        /// <summary>
        /// Builds the reference for the current expression. The chosen variable is kept only when
        /// the result type stays the same; without a type the content is cleared.
        /// </summary>
        private void InitObjectAttribute(Type resultType)
        {
            // Both values are captured before Content is replaced, because ObjectAttribute reads
            // from Content.
            var oldResultType = ObjectAttribute?.ResultType;
            var oldResultVariableName = ObjectAttribute?.ResultVariableName;

            if (resultType == null)
            {
                // Without a type, everything is reset: the reference, the selected variable and
                // the offered variables.
                Content = new List<ObjectAttributeReference>();
                _selectedVariableItem = null;
                _variables.Clear();
            }
            else
            {
                // The factory chooses the reference kind for the type. ResultType and Expression
                // are then set on it explicitly.
                var objectAttributeReference = ObjectAttributeReferenceFactory.Create(resultType, EditorArguments.BaseCI);
                objectAttributeReference.ResultType = resultType;
                objectAttributeReference.Expression = CurrentExpression;
                // Moving between two string attributes keeps the chosen variable. Moving from a
                // string attribute to a Guid one drops it, and the user must choose an Out Guid
                // variable.
                if (oldResultType == resultType)
                    objectAttributeReference.ResultVariableName = oldResultVariableName;
                Content = new List<ObjectAttributeReference> { objectAttributeReference };
                // LoadData runs LoadDataContext, which lists variables of the new type and
                // reselects the kept name.
                LoadData();
            }

            // These properties are derived from Content, so their bindings are refreshed by hand
            // after every rebuild.
            RaisePropertyChanged(() => SelectedVariableItem);
            RaisePropertyChanged(() => VariableValueType);
            RaisePropertyChanged(() => CanCreateVariable);
        }

        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);
            try
            {
                // The checks run in order and stop at the first failure. The finally block hands
                // this view model to the visitor even after an early return.
                if (string.IsNullOrWhiteSpace(CurrentExpression))
                {
                    ErrorMessage = Resources.AsqlExpressionIsEmpty;
                    return;
                }
                if (ObjectAttribute == null)
                {
                    ErrorMessage = Resources.AsqlExpressionNotValid;
                    return;
                }
                if (string.IsNullOrWhiteSpace(ObjectAttribute.ResultVariableName))
                {
                    ErrorMessage = Resources.ResultVariableNameIsEmpty;
                    return;
                }
                // Without an activity the existence check is skipped.
                if (ActivityModelItem != null)
                {
                    // Out variables of any type are accepted here, so only the name has to exist.
                    var variables = new WorkflowVariableManager(ActivityModelItem).GetVariables(ArgumentDirection.Out, null, false);
                    if (!variables.ContainsKey(ObjectAttribute.ResultVariableName))
                        ErrorMessage = string.Format(Resources.VariableNotFoundMessage, ObjectAttribute.ResultVariableName);
                }
            }
            finally
            {
                errorMessageVisitor.Accept(this);
            }
        }
    }
}
