/*
 * Drives an editor for one dynamic table column whose value comes either from picking a node in a
 * schema browser tree or from an Asql expression that is checked with the schema metadata client.
 * The constructor builds browser content from the property-name request and then attaches the
 * column, and the selection-mode command later swaps that content through AssignDynamicContent.
 * Both paths write the expression through CurrentExpression into the DynamicColumn and call
 * InitObjectAttribute, which sets the column's .NET type and resets the variable selection.
 * OnValidate repeats the schema check or the variable checks and passes the result to the error
 * visitor in a finally block.
 */
#region Imports

using System;
using System.Activities;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Activities.Presentation.Model;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.WPF.Controls.Commands;

#endregion

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.ViewModel
{
	/// <summary>
	/// The editor's own arguments are ObjectAttributeEditorArgumentsAttribute with a
	/// DynamicColumnViewModel value, while the embedded browser content works on
	/// RelatedObjectEditorArgumentsAttribute and ObjectReference taken from the property-name
	/// request.
	/// </summary>
	public class DynamicColumnEditorViewModel : ArgumentContentViewModel<ObjectAttributeEditorArgumentsAttribute, DynamicColumnViewModel>
	{

		private readonly ICommand _selectObjectModeCommand;
		private readonly ICommand _addVariableCommand;
		private VariableItem _selectedVariableItem;
		/// <summary>
		/// Holds the enum's default value until SelectObjectModeCommandExecute sets it, even though
		/// the constructor already shows SchemaBrowser content; OnValidate branches on this field,
		/// not on the type of DynamicContent.
		/// </summary>
		private AttributeSelectionType _attributeSelectionType;
		/// <summary>
		/// Searched by name in AddVariableCommandExecute and emptied by InitObjectAttribute when
		/// the result type becomes null.
		/// </summary>
		private readonly ObservableCollection<VariableItem> _variables = new ObservableCollection<VariableItem>();
		private ContentViewModel<ObjectReference> _dynamicContent;
		private readonly PropertyNameContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference> _propertyNameContentRequest;
		private string _currentExpression;

		private DynamicColumnViewModel _dynamicColumn;
		private bool _isReadOnly;

		public DynamicColumnEditorViewModel(ModelItemArgumentContentRequest<ObjectAttributeEditorArgumentsAttribute, DynamicColumnViewModel> modelItemArgumentContentRequest, PropertyNameContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference> propertyNameContentRequest, DynamicColumnViewModel dynamicColumn, bool isReadOnly = false)
			: base(modelItemArgumentContentRequest)
		{
			// Set before the commands and content are built, because AssignDynamicContent copies
			// IsReadOnly onto the browser request and CanCreateVariable reads it.
			_isReadOnly = isReadOnly;

			RaisePropertyChanged(() => this.IsReadOnly);
			RaisePropertyChanged(() => this.IsEnabled);

			this._selectObjectModeCommand = new DelegateCommand(SelectObjectModeCommandExecute);
			// Add-variable can run only when the editor is writable and VariableValueType yields a
			// type.
			this._addVariableCommand = new DelegateCommand(AddVariableCommandExecute, obj => CanCreateVariable);

			_propertyNameContentRequest = propertyNameContentRequest;
			//create a temp modelItemArgumentContentRequest for PropertyNameContentRequest content
			ModelItemArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference> propertyArgumentContentRequest = new ModelItemArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference>(_propertyNameContentRequest.EditorArguments, false, _propertyNameContentRequest.ActivityModelItem, modelItemArgumentContentRequest.IsReadOnly);

			// Starts in schema-browser mode; the request carries the outer request's IsReadOnly,
			// but the SchemaBrowser branch overwrites it with this editor's IsReadOnly.
			AssignDynamicContent(AttributeSelectionType.SchemaBrowser, propertyArgumentContentRequest);
			// The column is attached only after the initial content has loaded, and
			// CurrentExpression and the selection handlers write into it, so they depend on this
			// assignment.
			DynamicColumn = dynamicColumn;
		}

		public override bool IsReadOnly
		{
			get { return _isReadOnly; }
		}

		public ModelItem ActivityModelItem
		{
			get
			{
				return null;
			}
		}

		public ICommand SelectObjectModeCommand
		{
			get { return this._selectObjectModeCommand; }
		}

		public ICommand AddVariableCommand
		{
			get { return this._addVariableCommand; }
		}

		public ContentViewModel<ObjectReference> DynamicContent
		{
			get
			{
				return _dynamicContent;
			}
			set
			{
				_dynamicContent = value;

				RaisePropertyChanged("DynamicContent");
			}
		}

		public string CurrentExpression
		{
			get { return _currentExpression; }
			set
			{
				_currentExpression = value;
				// Writes straight through to the column, so assigning an expression while no
				// column is attached throws.
				DynamicColumn.Expression = value;
				RaisePropertyChanged("CurrentExpression");
			}
		}

		public DynamicColumnViewModel DynamicColumn
		{
			get { return _dynamicColumn; }
			set
			{
				// Reference comparison skips the notification when the same column is assigned
				// again.
				if (_dynamicColumn != value)
				{
					_dynamicColumn = value;
					RaisePropertyChanged(() => this.DynamicColumn);
				}
			}
		}

		protected override object LoadDataContext()
		{
			return null;
		}


		public VariableItem SelectedVariableItem
		{
			get { return _selectedVariableItem; }
			set
			{
				_selectedVariableItem = value;
				// The name is copied only when both a variable and ObjectAttribute exist; clearing
				// the selection leaves any name already stored on ObjectAttribute.
				if (_selectedVariableItem != null && ObjectAttribute != null)
				{
					ObjectAttribute.ResultVariableName = _selectedVariableItem.Name;
				}
				RaisePropertyChanged("SelectedVariableItem");
				RaisePropertyChanged("CanSaveDialog");
			}
		}

		public bool IsEnabled
		{
			get { return !IsReadOnly; }
		}

		public bool CanSelectObjectModeCommandExecute
		{
			get { return !IsReadOnly; }
		}

		public bool CanCreateVariable
		{
			// False whenever ObjectAttribute or its ResultType is null, since VariableValueType
			// returns null in those cases.
			get { return !IsReadOnly && this.VariableValueType != null; }
		}

		public bool CanSaveDialog
		{
			get
			{
				// Whitespace-only text fails, for example "  " trims to length 0.
				return !IsReadOnly && CurrentExpression != null && CurrentExpression.Trim().Length > 0;
			}
		}

		public string DataDefinitionName
		{
			// These read BaseCI from the property-name request, whereas the validation calls use
			// this editor's own EditorArguments.BaseCI.
			get { return _propertyNameContentRequest.EditorArguments.BaseCI.SchemaObjectName; }
		}

		public SchemaObjectType SchemaObjectType
		{
			get { return _propertyNameContentRequest.EditorArguments.BaseCI.SchemaObjectType; }
		}

		public Type VariableValueType
		{
			get
			{
				if (ObjectAttribute != null && ObjectAttribute.ResultType != null)
					return ObjectAttribute.ResultType;

				return null;
			}


		}

		protected ObjectAttributeReference ObjectAttribute
		{
			get { return null; }
		}

		#region method

		private void SelectObjectModeCommandExecute(object arg)
		{
			// The parameter must be a boxed AttributeSelectionType or its underlying integer type;
			// null or any other object makes the unboxing cast throw.
			_attributeSelectionType = (AttributeSelectionType)arg;
			this.InitNewRelatedObjects();
		}

		private void AddVariableCommandExecute(object arg)
		{
			var variableName = arg as string;
			// Null, non-string and empty parameters are ignored.
			if (string.IsNullOrEmpty(variableName))
				return;

			// LoadData runs before the lookup, which matches names exactly and case-sensitively;
			// when nothing matches, SelectedVariableItem becomes null.
			this.LoadData();
			this.SelectedVariableItem = this._variables.FirstOrDefault(p => p.Name == variableName);
		}

		private void InitNewRelatedObjects()
		{
			// Create a new ModelItemArgumentContentRequest for PropertyNameContentRequest content
			ModelItemArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference> argumentContentRequestForDynamicCreation = new ModelItemArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference>(_propertyNameContentRequest.EditorArguments, false, _propertyNameContentRequest.ActivityModelItem, IsReadOnly);

			// Unlike the constructor, this request takes this editor's IsReadOnly directly, and
			// every run replaces DynamicContent with newly built content.
			AssignDynamicContent(_attributeSelectionType, argumentContentRequestForDynamicCreation);
		}

		private void AssignDynamicContent(AttributeSelectionType selectObjectModeEnum, ModelItemArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference> modelItemArgumentContentRequest)
		{
			// Only SchemaBrowser and Asql build content; any other value keeps the previous
			// DynamicContent, which is then loaded again below.
			switch (selectObjectModeEnum)
			{
				case AttributeSelectionType.SchemaBrowser:
					modelItemArgumentContentRequest.IsReadOnly = IsReadOnly;
					DynamicBrowseObjectViewModel dynamicBrowseObjectViewModel = new DynamicBrowseObjectViewModel(modelItemArgumentContentRequest);
					dynamicBrowseObjectViewModel.SelectedItemChanged += this.DynamicBrowseObjectViewModelSelectedItemChanged;
					DynamicContent = dynamicBrowseObjectViewModel;
					break;
				case AttributeSelectionType.Asql:
					// ValidateEnteredExpression is handed to the text content as its check, so
					// accepting text there also updates CurrentExpression, the alias and the
					// column type.
					TextBrowseObjectViewModel textBrowseObjectViewModel = new TextBrowseObjectViewModel(modelItemArgumentContentRequest, ValidateEnteredExpression);
					// Seeds the text with the current expression, so an expression picked in the
					// browser carries over when switching to Asql mode.
					textBrowseObjectViewModel.SelectedValue = CurrentExpression;
					textBrowseObjectViewModel.SelectedValueChanged += this.TextBrowseObjectViewModelSelectedValueChanged;
					DynamicContent = textBrowseObjectViewModel;
					break;
			}

			if (DynamicContent != null)
			{
				DynamicContent.LoadData();
			}
		}

		private void TextBrowseObjectViewModelSelectedValueChanged(string obj)
		{
			// Any text change discards the derived type: the column type becomes null and the
			// variables reset until ValidateEnteredExpression accepts an expression.
			InitObjectAttribute(null);
		}

		internal bool ValidateEnteredExpression(string expression)
		{
			// The expression is sent as "<expr> as TestColumn", so "Price * 2" becomes "Price * 2
			// as TestColumn", in column-list form.
			ServiceResult<SchemaValidationResult> schemaValidationResult = SchemaMetadataClient.ValidateColumn(EditorArguments.BaseCI, string.Format("{0} as TestColumn", expression));
			// A failed service call returns false without setting an error or resetting the type.
			if (!schemaValidationResult.IsValid)
				return false;

			if (schemaValidationResult.Result.IsValid)
			{
				// Exactly one resulting column is accepted: the expression is stored, the alias is
				// derived from it and the column's data type is mapped to a general .NET type.
				// Zero or several columns both fall through to the multiple-columns error.
				if (schemaValidationResult.Result.Columns.Length == 1)
				{
					CurrentExpression = expression;
					this.DynamicColumn.UpdateColumnAliasFromExpression(expression);
					SchemaValidationResultColumn column = schemaValidationResult.Result.Columns[0];
					InitObjectAttribute(DataTypeManager.Instance.GetGeneralType(column.DataType));
					return true;
				}
				SetError(Resources.AsqlExpressionContainsMultipleColumns);
			}
			else
			{
				InitObjectAttribute(null);
				SetError(schemaValidationResult.Result.ErrorMessage);
			}
			return false;
		}

		private void DynamicBrowseObjectViewModelSelectedItemChanged(TreeViewItemViewModel item)
		{

			IDynamicTreeViewItemViewModel dynamicTreeViewItemViewModel = item as IDynamicTreeViewItemViewModel;
			if (dynamicTreeViewItemViewModel == null)
				return;

			string expression = dynamicTreeViewItemViewModel.Expression;
			Type attributeType;
			AttributeType columnType;

			// Three node kinds map to a column type: attributes use their own datatype, relation
			// attributes become Guid and display expressions become text. Any other dynamic node
			// returns without touching the column.
			AttributeViewModel attributeViewModel = dynamicTreeViewItemViewModel as AttributeViewModel;
			if (attributeViewModel != null)
			{
				columnType = attributeViewModel.Attribute.Datatype;
				attributeType = DataTypeManager.Instance.GetGeneralType(attributeViewModel.Attribute.Datatype);
			}
			else if (dynamicTreeViewItemViewModel is RelationAttributeViewModel)
			{
				columnType = AttributeType.Guid;
				attributeType = typeof(Guid);
			}
			else if (dynamicTreeViewItemViewModel is DisplayExpressionTreeViewItem)
			{
				columnType = AttributeType.Text;
				attributeType = typeof(string);
			}
			else
			{
				return;
			}

			
			
			// InitObjectAttribute reads CurrentExpression, so the expression is assigned first;
			// here the alias comes from the node title, while Asql mode derives it from the
			// expression.
			CurrentExpression = expression;
			this.DynamicColumn.Alias = item.Title;
			this.DynamicColumn.AttributeType = columnType;
			InitObjectAttribute(attributeType);

		}

		/// <summary>
		/// Makes the same request as ValidateEnteredExpression but changes no state: it returns an
		/// empty string when valid and otherwise the service or schema message. Zero columns count
		/// as valid here, unlike in ValidateEnteredExpression.
		/// </summary>
		private string GenerateMessageFromschemaValidationResult(string expression)
		{
			string messageString = string.Empty;
			ServiceResult<SchemaValidationResult> schemaValidationResult = SchemaMetadataClient.ValidateColumn(EditorArguments.BaseCI, string.Format("{0} as TestColumn", expression));
			if (!schemaValidationResult.IsValid)
				messageString = schemaValidationResult.ErrorMessage;
			else
			{
				if (schemaValidationResult.Result.IsValid)
				{
					if (schemaValidationResult.Result.Columns.Length > 1)
						messageString = Resources.AsqlExpressionContainsMultipleColumns;
				}
				else
				{
					messageString = schemaValidationResult.Result.ErrorMessage;
				}
			}
			return messageString;
		}

		protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
		{
			base.OnValidate(errorMessageVisitor);

			// The finally block reports ErrorMessage to the visitor on every path, including each
			// early return.
			try
			{
				if (_attributeSelectionType == AttributeSelectionType.Asql)
				{
					// In Asql mode AssignDynamicContent installs a TextBrowseObjectViewModel, so
					// the cast matches; the raw text is checked because CurrentExpression changes
					// only after a successful validation.
					String selectedValue = ((TextBrowseObjectViewModel)this.DynamicContent).SelectedValue;

					ErrorMessage = GenerateMessageFromschemaValidationResult(selectedValue);

					if (!String.IsNullOrEmpty(ErrorMessage))
					{
						return;
					}

				}
				else
				{
					// Outside Asql mode the checks run only once a variable is chosen, in order:
					// expression present, attribute present, schema check, variable name, result
					// type, then the name among the Out variables from WorkflowVariableManager.
					// The first failure sets the message.
					if (SelectedVariableItem == null)
						return;

					if (string.IsNullOrEmpty(CurrentExpression) || string.IsNullOrEmpty(this.CurrentExpression.Trim()))
					{
						ErrorMessage = Resources.AsqlExpressionIsEmpty;
						return;
					}
					if (ObjectAttribute == null)
					{
						ErrorMessage = Resources.AsqlExpressionNotValid;
						return;
					}
					ErrorMessage = GenerateMessageFromschemaValidationResult(CurrentExpression);

					if (!String.IsNullOrEmpty(ErrorMessage))
					{
						return;
					}
					if (String.IsNullOrEmpty(ObjectAttribute.ResultVariableName) || String.IsNullOrEmpty(ObjectAttribute.ResultVariableName.Trim()))
					{
						ErrorMessage = Resources.ResultVariableNameIsEmpty;
						return;
					}
					if (ObjectAttribute.ResultType == null)
					{
						ErrorMessage = Resources.ResultTypeIsEmpty;
						return;
					}

					WorkflowVariableManager variableManager = new WorkflowVariableManager(this.ActivityModelItem);
					var variables = variableManager.GetVariables(ArgumentDirection.Out, null, false);
					if (!variables.ContainsKey(ObjectAttribute.ResultVariableName))
					{
						ErrorMessage = String.Format(Resources.VariableNotFoundMessage, ObjectAttribute.ResultVariableName);
						return;
					}
				}
			}
			finally
			{
				errorMessageVisitor.Accept(this);
			}


		}

		private void InitObjectAttribute(Type resultType)
		{
			Type oldResultType = null;
			String oldResultVariableName = null;
			// The column type is updated first and unconditionally, so a null resultType clears it
			// as well.
			this.DynamicColumn.ColumnType = resultType;
			if (this.ObjectAttribute != null)
			{
				
				oldResultType = ObjectAttribute.ResultType;
				oldResultVariableName = ObjectAttribute.ResultVariableName;
			}

			// A null type clears Content, the selected variable and the variable list together.
			if (resultType == null)
			{
				Content = null;
				SelectedVariableItem = null;
				_variables.Clear();
				
			}
			else
			{
				ObjectAttributeReference objectAttributeReference = ObjectAttributeReferenceFactory.Create(resultType, this.EditorArguments.BaseCI);
				objectAttributeReference.ResultType = resultType;
				objectAttributeReference.Expression = CurrentExpression;
				// A changed type drops the selected variable, while an unchanged type carries the
				// previous variable name onto the new reference.
				if (oldResultType != resultType)
				{
					SelectedVariableItem = null;
				}
				else
				{
					objectAttributeReference.ResultVariableName = oldResultVariableName;
				}
			}

			// These properties derive from Content or ObjectAttribute, which have no setter here
			// to raise their notifications, so they are raised explicitly after each type change.
			RaisePropertyChanged("Content");
			RaisePropertyChanged("DataContext");
			RaisePropertyChanged("CanCreateVariable");
			RaisePropertyChanged("CanSaveDialog");
			RaisePropertyChanged("VariableValueType");
		}

		protected override bool OnSaveCanExecute(object obj)
		{
			return base.OnSaveCanExecute(obj);
		}

		protected override void SelectItemCommandExecute(object obj)
		{
			// Choosing an item saves at once by running SaveCommand with this view model as its
			// parameter.
			this.SaveCommand.Execute(this);
		}
		#endregion
	}
}
