/*
 * The code-behind for a modal dialog that edits a GetDataViewModel, which is held as the window's
 * DataContext. The view model's add and edit callbacks are pointed at this window, so its commands
 * can open a modal object-attribute browse window. That browse window is built from the view
 * model's current data definition and schema object type. The callbacks return the first chosen
 * attribute reference, or null when the dialog is cancelled or nothing is chosen. Switching the
 * data definition in the lookup asks the view model to confirm first. OK runs the save command and
 * closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Activities.Presentation.Model;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseObjects;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.WPF.Controls.Lookups;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Data
{
	/// <summary>
	/// Interaktionslogik für GetDataEditor.xaml
	/// </summary>
	public partial class GetDataEditor : EditorWindow
	{
		public GetDataEditor()
		{
			InitializeComponent();
		}

		public GetDataEditor(GetDataViewModel viewModel)
			: this()
		{
			ViewModel = viewModel;
			// The view model's commands call back into these methods, so each browse dialog they
			// open is owned by this window.
			ViewModel.GetAddCommandResult = ExecuteAdd;
			ViewModel.GetEditCommandResult = ExecuteEdit;
		}

		#region Events

		private void DataDefinitionsLookup_OnSelectionChanging(object sender, Lookup.SelectedItemChangingEventArgs e)
		{
			if (Equals(e.NewItem, e.OldItem)) return;
			// A first selection, where nothing was chosen before, needs no confirmation.
			if (e.OldItem == null) return;
			// Two descriptors with the same Name count as the same entry, so the user is not
			// prompted.
			if (e.OldItem != null && e.NewItem != null && ((SchemaEntryDescriptor)e.NewItem).Name == ((SchemaEntryDescriptor)e.OldItem).Name) return; // Objectdefinition could have changed, though the Lookup item is the same

			// If the view model's confirmation returns false, the lookup keeps the old definition.
			e.Cancel = !ViewModel.InternalConfirmSchemaObjectChange();
		}

		private ObjectAttributeReference ExecuteEdit(ObjectAttributeReference arg)
		{
			// On the add path arg is null, so the browse window opens with no current expression.
			var editScript = CreateBrowseWindow(arg, ViewModel.ModelItem, ViewModel.IsReadOnly);
			editScript.Owner = GetWindow(this);
			editScript.Title = Properties.Resources.ObjectAttributeBrowseTitle;
			// ShowDialog returns a nullable bool, so only an explicit true counts as accepted.
			if (editScript.ShowDialog() == true)
			{
				if (editScript.ViewModel.Content != null && editScript.ViewModel.Content.Any())
				{
					// Only the first entry is returned, and any further selections are dropped.
					return editScript.ViewModel.Content[0];
				}
			}

			// Null tells the caller that the dialog was cancelled or nothing was selected.
			return null;
		}

		private ObjectAttributeReference ExecuteAdd()
		{
			return ExecuteEdit(null);
		}
		
		private void ButtonClick(object sender, RoutedEventArgs e)
		{
			if (ViewModel.SaveCommand.CanExecute(null))
			{
				ViewModel.SaveCommand.Execute(null);
				// DialogResult is set only when saving was allowed, so otherwise the window stays
				// open.
				DialogResult = true;
			}
		}

		private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				// Only a left-button double-click edits the selected output item.
				ViewModel.EditCommand.Execute(ViewModel.SelectedOutputItem);
			}
		}

		#endregion

		private BrowseObjectAttribute CreateBrowseWindow(ObjectAttributeReference expression, ModelItem activityModelItem, bool isReadOnly)
		{
			// With no data definition, the descriptor gets Guid.Empty and a null name.
			var baseCi = new SchemaObjectDescriptor(ViewModel.DataDefinition != null ? ViewModel.DataDefinition.Id : Guid.Empty, ViewModel.SchemaObjectType,
				ViewModel.DataDefinition != null ? ViewModel.DataDefinition.Name : null);
			var objectAttributeArguments = new ObjectAttributeEditorArgumentsAttribute(baseCi);
			// The expression is wrapped in a one-item list, so on add that list holds a single
			// null.
			var contentRequest = new ModelItemArgumentContentRequest<ObjectAttributeEditorArgumentsAttribute, ObjectAttributeReference>(new List<ObjectAttributeReference> { expression },
				objectAttributeArguments, false, activityModelItem, isReadOnly);
			// The related-object arguments reuse the same base descriptor and enable showing
			// related data definitions.
			var relatedObjectArguments = new RelatedObjectEditorArgumentsAttribute(
				objectAttributeArguments.BaseCI, null, false, true, true, false, false,
				null, true, true, null, true)
			{ ShowRelatedDataDefinitions = true };
			var contentViewModel = new ObjectAttributeBrowseObjectViewModel(contentRequest, new PropertyNameContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference>(
				relatedObjectArguments, false, this.ViewModel.ModelItem, isReadOnly: isReadOnly));
			if (expression != null)
			{
				contentViewModel.CurrentExpression = expression.Expression;
			}
			var browseObjectArgumentsEditor = new BrowseObjectAttribute(contentViewModel);
			return browseObjectArgumentsEditor;
		}

		#region Properties

		public GetDataViewModel ViewModel
		{
			// A plain cast of DataContext, which gives null when no view model has been assigned.
			get { return (GetDataViewModel)this.DataContext; }
			set
			{
				this.DataContext = value;
			}
		}

		#endregion
	}
}
