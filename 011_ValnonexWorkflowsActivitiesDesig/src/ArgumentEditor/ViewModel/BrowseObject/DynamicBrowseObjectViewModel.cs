/*
 * Lets a user pick one or more object expressions relative to a base schema object, and turns each
 * picked expression into a DynamicObjectReference held in Content. GetData builds a schema tree
 * filter from the editor arguments and target CIs. It then restores earlier selections, from saved
 * Content or from the initial selections, and returns the tree view model for the base CI or data
 * definition. Every change to SelectedObjects rebuilds Content, and every where-expression change
 * is copied into each reference. Expressions are checked through
 * SchemaMetadataClient.ValidateColumn, and each result is cached per expression until the base CI
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Data.Asql;
using Valnonex.WPF.Controls.Commands;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Asql;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.WhereExpression;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject {
	public class DynamicBrowseObjectViewModel :
		ArgumentContentViewModel<RelatedObjectEditorArgumentsAttribute, ObjectReference>
	{
		private readonly ICommand _selectItemCommand;
		private readonly ICommand _addExpressionCommand;
		/// <summary>
		/// Serializes the blocks in this class that add items to or remove items from
		/// SelectedObjects.
		/// </summary>
		private object _padLock = new object();
		/// <summary>
		/// Shared by the configuration item and data definition tree view models created in
		/// GetData, so repeated loads reuse one schema cache.
		/// </summary>
		private EntitySchemaCache _dynamicTreeCache = new EntitySchemaCache();
		private WhereExpressionViewModel _whereExpression;
		private ObservableCollection<IDynamicTreeViewItemViewModel> _selectedObjects = new ObservableCollection<IDynamicTreeViewItemViewModel>();
		private AsqlEditorViewModel _editorViewModel;
		private bool _isReletedObjectsEnabled;
		private bool _isAddExpressionEnabled;
		/// <summary>
		/// Caches validation results per expression string, so CheckDataDefinitionAttributes asks
		/// the schema service only once for each distinct expression. Entries are cleared when the base CI changes.
		/// </summary>
		private Dictionary<string, CheckResult> _validationExpression = new Dictionary<string, CheckResult>();

		public DynamicBrowseObjectViewModel( ArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference> argumentContentRequest)
			: base(argumentContentRequest)
		{
			_selectItemCommand = new DelegateCommand(OnSelectItemCommandExecute);
			_addExpressionCommand = new DelegateCommand(OnAddExpressionCommandExecute);
			// Subscribed before anything is selected, so every later change rebuilds Content,
			// including the additions GetData makes while restoring.
			SelectedObjects.CollectionChanged += SelectedItemsCollectionChanged;
			_whereExpression = new WhereExpressionViewModel(this);
			_whereExpression.ObjectExpressionChanged += WhereExpressionObjectExpressionChanged;
			IsReletedObjectsEnabled = argumentContentRequest.EditorArguments.IsDynamicReletedObjectsEnabled;
			IsAddExpressionEnabled = argumentContentRequest.EditorArguments.IsDynamicAddExpressionEnabled;
			EditorViewModel = new AsqlEditorViewModel();
			RaisePropertyChanged(() => IsReadOnly);
			RaisePropertyChanged(() => IsEnabled);
			// Cached validation results belong to the old base CI, so they are dropped; the
			// properties derived from BaseCI are then announced again for bindings.
			EditorArguments.BaseCiChanged += (sender, args) =>
			{
				_validationExpression.Clear();
				RaisePropertyChanged("BaseCIId");
				RaisePropertyChanged("BaseCIType");
				RaisePropertyChanged("IsBaseCiUsed");
			};
		}

		public bool IsEnabled
		{
			get
			{
				return !IsReadOnly;
			}
		}

		public AsqlEditorViewModel EditorViewModel
		{
			get
			{
				return _editorViewModel;
			}
			set
			{
				if (_editorViewModel == value) return;
				_editorViewModel = value;
				RaisePropertyChanged("EditorViewModel");
			}
		}

		public bool IsReletedObjectsEnabled
		{
			get
			{
				// The getter combines the stored flag with the read-only state, but the setter
				// raises a change only when the stored flag changes, so toggling IsReadOnly alone
				// raises nothing here.
				return _isReletedObjectsEnabled && !IsReadOnly;
			}

			set
			{
				if (_isReletedObjectsEnabled == value) return;

				_isReletedObjectsEnabled = value;
				RaisePropertyChanged("IsReletedObjectsEnabled");
			}
		}

		public bool IsAddExpressionEnabled
		{
			get
			{
				return _isAddExpressionEnabled && !IsReadOnly;
			}

			set
			{
				if (_isAddExpressionEnabled == value) return;

				_isAddExpressionEnabled = value;
				RaisePropertyChanged("IsAddExpressionEnabled");
			}
		}

		public Guid BaseCIId
		{
			get
			{
				// Guid.Empty stands for no base CI.
				return EditorArguments.BaseCI != null ? EditorArguments.BaseCI.ObjectId : Guid.Empty;
			}
		}

		public SchemaType BaseCIType
		{
			get
			{
				if (EditorArguments.BaseCI != null)
				{
					if (EditorArguments.BaseCI.SchemaObjectType == SchemaObjectType.ConfigurationItem)
						return SchemaType.DataDefinition;
					if (EditorArguments.BaseCI.SchemaObjectType == SchemaObjectType.DataDefinition)
						return SchemaType.ConfigurationItem;

					return SchemaType.ConfigurationItem; //Standard value = CI
				}
				return SchemaType.ConfigurationItem;
			}
		}

		public event Action<TreeViewItemViewModel> SelectedItemChanged;

		public ICommand SelectItemCommand
		{
			get { return _selectItemCommand; }
		}

		private void OnSelectItemCommandExecute(object obj)
		{
			OnSelectedItemChanged(obj as TreeViewItemViewModel);
		}

		private void OnSelectedItemChanged(TreeViewItemViewModel treeViewItemViewModel)
		{
			if (SelectedItemChanged != null)
			{
				SelectedItemChanged(treeViewItemViewModel);
			}
		}

		private void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Content is rebuilt from the whole collection on every change, not from the added or
			// removed items alone.
			var collection = sender as ObservableCollection<IDynamicTreeViewItemViewModel>;
			if (collection != null)
			{
				CreateContent(collection);
			}
			RaisePropertyChanged("Content");
			RaisePropertyChanged("DataContext");
			RaisePropertyChanged("SelectedObjects");
		}

		private void CreateContent(IList<IDynamicTreeViewItemViewModel> selectedItems)
		{
			// The existing list is reused when present, so references held elsewhere to Content
			// see the rebuild.
			if (Content == null)
			{
				Content = new List<ObjectReference>();
			}
			else
			{
				Content.Clear();
			}
			// Removing the last selection leaves Content empty and marks it obsolete. Null entries
			// count toward the total but add no reference.
			IsContentObsolete = selectedItems.Count <= 0;
			foreach (var selectedItem in selectedItems)
			{
				if (selectedItem == null) continue;

				AssignNewContent(selectedItem);
			}
		}

		private void AssignNewContent(IDynamicTreeViewItemViewModel selectedItem)
		{
			var dynamicObjectReference = CreateDynamicObjectReference(selectedItem);

			Content.Add(dynamicObjectReference);
		}

		private DynamicObjectReference CreateDynamicObjectReference(IDynamicTreeViewItemViewModel selectedItem)
		{
			// With no target CIs the result type is a bare DataDefinition descriptor; otherwise
			// only the first target is used, so targets A and B give A. Every reference gets the
			// current shared where expression.
			var resultType = new SchemaObjectDescriptor {SchemaObjectType = SchemaObjectType.DataDefinition};
            if (EditorArguments.TargetCIs != null && EditorArguments.TargetCIs.Any())
			{
				resultType = EditorArguments.TargetCIs.First();
			}
			var dynamicObjectReference = new DynamicObjectReference
			{
				ResultSchemaObject = resultType,
				BaseSchemaObject = EditorArguments.BaseCI,
				Filter = EditorArguments.Filter,
				BaseObjectExpression = selectedItem.Expression,
				WhereExpression = WhereExpression.ObjectExpression
			};
			return dynamicObjectReference;
		}
        
		public ICommand AddExpressionCommand
		{
			get { return _addExpressionCommand; }
		}

		private void OnAddExpressionCommandExecute(object obj)
		{
			// obj is the expression text; a null or empty string, or a value that is not a string,
			// adds nothing.
			IDynamicTreeViewItemViewModel newSelectedItem = new DynamicTreeViewItemViewModel(null, false);
			newSelectedItem.Expression = obj as string;
			if (!string.IsNullOrEmpty(newSelectedItem.Expression))
			{
				if (!SelectedObjects.Contains(newSelectedItem))
				{
					var validate = ValidateAddedExpression(newSelectedItem.Expression);
					if (!validate.IsValid)
					{
						// An invalid expression only sets the error and is not added.
						SetError(validate.ErrorMessage);
					}
					else
					{
						lock (_padLock)
						{
							// In single selection the previous item is cleared first, so at most
							// one item remains.
							if (!AllowMultiSelection) SelectedObjects.Clear();
							SelectedObjects.Add(newSelectedItem);
						}
					}
				}
			}
		}

		public bool AllowMultiSelection
		{
			get
			{
				// Both conditions are needed: MultiSelect set for a result that is not an array
				// still gives single selection.
				return EditorArguments.MultiSelect && IsResultValueArray;
			}
		}

		public Visibility AllowWhereExpression
		{
			get
			{
				return EditorArguments.AllowWhereExpression ?
								 Visibility.Visible : Visibility.Collapsed;
			}
		}

		public string DynamicExpressionSelectBarTitle
		{
			get
			{
				return AllowMultiSelection
						 ? Resources.ExpressionSelectBarMultiple
						 : Resources.ExpressionSelectBarSingle;
			}
		}

		protected override object LoadDataContext()
		{
			return GetData();
		}

		public SchemaEntryDescriptor GetDataDefinitions()
		{
			return null;
		}

		private object GetData()
		{
			var filter = new SchemaTreeViewFilter
			{
				HideAttributes = !EditorArguments.AllowAttribute,
				HideDisplayExpression = EditorArguments.HideDisplayExpression,
				HideRelatons = EditorArguments.HideRelatons,
				ShowRelatedDataDefinitions = EditorArguments.ShowRelatedDataDefinitions
			};

			if (EditorArguments.TargetCIEqualsToBaseCI && EditorArguments.BaseCI != null)
			{
				// This overwrites TargetCIs on the editor arguments themselves, and
				// CreateDynamicObjectReference and the wrong-type error message read that list
				// later.
				EditorArguments.TargetCIs = new List<SchemaObjectDescriptor> { EditorArguments.BaseCI };
			}
			
			if (EditorArguments.TargetCIs != null && EditorArguments.TargetCIs.Count > 0)
			{
				foreach (var targetCi in EditorArguments.TargetCIs)
				{
					// Assigned on each pass, so the type of the last target is the one that
					// remains.
					filter.TargetObjectType = targetCi.SchemaObjectType;
					if (targetCi.SchemaObjectType == SchemaObjectType.DataDefinition)
					{
						filter.TargetSchemaDataDefinitions.Add(targetCi.SchemaObjectName);
					}
					else
					{
						if (string.IsNullOrEmpty(targetCi.SchemaObjectName))
						{
							// A CI target without a name takes every mandatory data definition for
							// CIs except SPSCommonClassBase. A failed service call makes the whole
							// data context null.
							var cias = SchemaMetadataClient.GetCIMandatoryDataDefinitions();
							if (!cias.IsValid) return null;
							filter.TargetSchemaDataDefinitions.AddRange(cias.Result.Where(dd => string.Compare(dd, "SPSCommonClassBase", StringComparison.CurrentCultureIgnoreCase) != 0));
						}
						else
						{
							var ci = SchemaMetadataClient.GetConfigurationItemByName(targetCi.SchemaObjectName);
							if (!ci.IsValid) return null;
							var targetCI = ci.Result;
							if (targetCI == null)
								throw new InvalidOperationException(string.Format("Target CI '{0}' is not found", targetCi.SchemaObjectName));
							// A named CI contributes only composition entries that are
							// configuration items with Many cardinality, again excluding
							// SPSCommonClassBase.
							filter.TargetSchemaDataDefinitions.AddRange(
								targetCI.Composition.Where(
									relatedDataDefinition => relatedDataDefinition.RelatedDataDefinition.SchemaType == SchemaType.ConfigurationItem &&
																 relatedDataDefinition.Cardinality == SchemaCompositionCardinality.Many &&
																 string.Compare(relatedDataDefinition.RelatedDataDefinition.Name, "SPSCommonClassBase", StringComparison.CurrentCultureIgnoreCase) != 0)
								.Select(relatedDataDefinition => relatedDataDefinition.RelatedDataDefinition.Name));
						}
					}
				}
			}
			// Without a base CI there is no tree to show, so nothing is restored either.
			if (EditorArguments.BaseCI == null) return null;

			if (Content != null && Content.Any())
			{
				// A copy is taken because each addition to SelectedObjects runs CreateContent,
				// which clears and refills Content while this loop runs.
				var content = new ObjectReference[Content.Count];
				Content.CopyTo(content, 0);
				foreach (DynamicObjectReference co in content)
				{
					// All references share one where expression, so the last non-null one read
					// here is the one that stays.
					if (WhereExpression != null && co.WhereExpression != null)
					{
						WhereExpression.ObjectExpression = co.WhereExpression;
					}

					IDynamicTreeViewItemViewModel item = new DynamicTreeViewItemViewModel(null, false);
					item.Expression = co.BaseObjectExpression;
					if (!string.IsNullOrEmpty(item.Expression))
					{
						// Duplicates are found ignoring case, so saved expressions "Owner" and
						// "owner" restore a single item.
						if (!SelectedObjects.Any(a => a.Expression.EqualsOrdIgnoreCase(item.Expression)))
						{
							lock (_padLock)
							{
								SelectedObjects.Add(item);
							}
						}
					}
				}

				// The rebuilt references took their result type from TargetCIs; this copies the
				// saved result types back by position.
				for (var i = 0; i < Content.Count; i++)
				{
					Content[i].ResultSchemaObject = content[i].ResultSchemaObject;
				}
			}
			else
			{
				if (EditorArguments.InitialSelectedObjects != null && EditorArguments.InitialSelectedObjects.Any())
				{
					// With no saved content, the initial selections are added one by one, and each
					// addition rebuilds Content.
					foreach (var item in EditorArguments.InitialSelectedObjects)
					{
						if (item.RelatedDataDefinition != null)
							item.RelatedDataDefinition.SchemaType = BaseCIType;
						SelectedObjects.Add(item);
					}
					RaisePropertyChanged("SelectedObjects");
				}
			}

			switch (EditorArguments.BaseCI.SchemaObjectType)
			{
				case SchemaObjectType.ConfigurationItem:
					var CI = SchemaMetadataClient.GetConfigurationItemByName(EditorArguments.BaseCI.SchemaObjectName);
					return !CI.IsValid
						? null
						: new ConfigurationItemViewModel(CI.Result, filter, _dynamicTreeCache);

				case SchemaObjectType.DataDefinition:
					var DD = SchemaMetadataClient.GetDataDefinitionByName(EditorArguments.BaseCI.SchemaObjectName);
					return !DD.IsValid
						? null
						: new DataDefinitionViewModel(DD.Result, filter, _dynamicTreeCache);

				default:
					// Any base object type other than configuration item or data definition is
					// rejected.
					throw new Exception("Unknown SchemaObjectType value.");
			}
		}

		private void WhereExpressionObjectExpressionChanged(object sender, ObjectExpression objectExpression)
		{
			if (Content != null)
			{
				foreach (DynamicObjectReference dynamicObjectReference in Content)
				{
					// A null where expression leaves the references unchanged.
					if (WhereExpression != null && WhereExpression.ObjectExpression != null)
					{
						dynamicObjectReference.WhereExpression = WhereExpression.ObjectExpression;
					}
				}
			}
		}

		public Visibility IsSelectionBoxVisible
		{
			get
			{
				return AllowMultiSelection ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		public IDynamicTreeViewItemViewModel UnSelectContent
		{
			get
			{
				return null;
			}
			set
			{
				// The setter works as a remove action and the getter always returns null, so
				// binding the same item again still reaches the setter. Matching is by exact,
				// case-sensitive expression, and the tree item is unchecked so the tree shows the
				// removal.
				if (SelectedObjects != null && value != null && !IsReadOnly)
				{
					lock (_padLock)
					{
						var selectedObject =
							SelectedObjects.FirstOrDefault(p => p.Expression == value.Expression) as DynamicTreeViewItemViewModel;
						if (selectedObject != null)
						{
							if (selectedObject.IsChecked)
								selectedObject.IsChecked = false;
							SelectedObjects.Remove(selectedObject);
						}
					}
				}
			}
		}

		public ObservableCollection<IDynamicTreeViewItemViewModel> SelectedObjects
		{
			get
			{
				return _selectedObjects;
			}

			set
			{
				_selectedObjects = value;
			}
		}

		public WhereExpressionViewModel WhereExpression
		{
			get
			{
				return _whereExpression;
			}

			set
			{
				_whereExpression = value;
			}
		}

		public bool IsBaseCiUsed
		{
			get
			{
				return EditorArguments.BaseCI != null;
			}
		}

		protected override bool OnSaveCanExecute(object obj)
		{
			if (EditorArguments.IsMandatory 
                && IsContentObsolete 
                && base.OnSaveCanExecute(obj))
			{
				return true;
			}
			return base.OnSaveCanExecute(obj);
		}

		protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
		{
			// The schema checks run only with a base CI. CheckDataDefinitionAttributes may remove
			// items and extend ErrorMessage before the visitor reads it, and overall validity also
			// requires a valid where expression.
			base.OnValidate(errorMessageVisitor);
			if (EditorArguments.BaseCI != null)
			{
				CheckDataDefinitionAttributes();
				errorMessageVisitor.Accept(this);
				_whereExpression.Validate(errorMessageVisitor);
				IsValid = IsValid & _whereExpression.IsValid;
			}
		}

		private CheckResult ValidateAddedExpression(string expression)
		{
			if (EditorArguments.BaseCI != null)
			{
				return CheckExpressionDataDefinitionAttributes(expression);                
			}
			// Without a base CI any expression is accepted, because a new CheckResult defaults to
			// valid.
			return new CheckResult();
		}

		private void CheckDataDefinitionAttributes()
		{
			var count = SelectedObjects.Count;
			// The walk runs from the end, so RemoveAt(i) never shifts an item still to be visited.
			// With three items and index 2 invalid, index 2 is removed and indices 1 and 0 are
			// still correct.
			var i = count - 1;
			while (i > -1)
			{
				CheckResult checkResult;
				if (!_validationExpression.ContainsKey(SelectedObjects[i].Expression))
				{
					checkResult = CheckExpressionDataDefinitionAttributes(SelectedObjects[i].Expression);
					_validationExpression[SelectedObjects[i].Expression] = checkResult;
				}
				else
				{
					checkResult = _validationExpression[SelectedObjects[i].Expression];
				}

				if (!checkResult.IsValid)
				{
					SelectedObjects.RemoveAt(i);
					// Messages from several invalid expressions are joined with line breaks.
					ErrorMessage += string.IsNullOrEmpty(ErrorMessage)
										? checkResult.ErrorMessage
										: string.Format("\r\n{0}", checkResult.ErrorMessage);
				}
				i--;
			}
			// The content becomes obsolete only when validation emptied a list that had items.
			if (SelectedObjects.Count == 0 && count > 0)
				IsContentObsolete = true;
		}

		private CheckResult CheckExpressionDataDefinitionAttributes(string expression)
		{
			// The expression is checked by sending it as a column aliased TestColumn against the
			// base object, which is always described as a DataDefinition whatever its real type.
			var result = SchemaMetadataClient.ValidateColumn(
								new SchemaObjectDescriptor(EditorArguments.BaseCI.ObjectId, SchemaObjectType.DataDefinition,
														 EditorArguments.BaseCI.SchemaObjectName),
								 string.Format("{0} as TestColumn", expression));

			var resultErrorMessage = new CheckResult();
			if (!result.IsValid || !result.Result.IsValid)
			{
				resultErrorMessage.IsValid = false;
				// When the service call itself fails, its own message is taken; there is no inner result.
				resultErrorMessage.ErrorMessage = result.IsValid ? result.Result.ErrorMessage : result.ErrorMessage;
				return resultErrorMessage;
			}

			var columns = result.Result.Columns;
			// The expression is accepted only when its first column is a data definition attribute
			// or a relation attribute.
			if (columns == null || columns.Length == 0 ||
				(columns[0].DataType != QueryAttributeType.DataDefinitionAttribute &&
				 columns[0].DataType != QueryAttributeType.RelationAttribute))
			{
				resultErrorMessage.IsValid = false;

				// Target names are joined with commas for the message, so targets A and B give "A,
				// B"; no targets give an empty list.
				var targetCIs = "";
				if (EditorArguments.TargetCIs != null)
				{
					foreach (var ci in EditorArguments.TargetCIs)
					{
						if (targetCIs.Length > 0)
						{
							targetCIs += ", ";
						}
						targetCIs += ci.SchemaObjectName;
					}
				}

				resultErrorMessage.ErrorMessage = string.Format(
					Resources.ExpressionWrongType,
					targetCIs);
			}
			return resultErrorMessage;
		}

		protected override void ClearSelectedObjectsCollection()
		{
			var count = SelectedObjects.Count;

			// Removing from the end keeps the index i - 1 valid after each removal through
			// UnSelectContent.
			for (var i = count; i > 0; i--)
			{
				UnSelectContent = SelectedObjects[i - 1];
			}
		}

		/// <summary>
		/// A new instance means valid with no message unless arguments say otherwise.
		/// </summary>
		private class CheckResult
		{
			public string ErrorMessage { get; set; }
			public bool IsValid { get; set; }

			public CheckResult(string errorMessage = null,
											  bool isValid = true)
			{
				ErrorMessage = errorMessage;
				IsValid = isValid;
			}
		}
	}
}
