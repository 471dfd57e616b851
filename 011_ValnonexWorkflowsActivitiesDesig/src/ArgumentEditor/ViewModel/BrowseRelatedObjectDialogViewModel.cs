/*
 * Drives a modal picker for object references that belong to a workflow designer model item.
 * ShowDialog builds a RelatedObjectEditorArgumentsAttribute from the selection flags, with
 * SourceSchemaObject as the only target type. It wraps those arguments and a copy of Value in a
 * content request, opens a BrowseObjectReference window and, on confirmation, copies the picked
 * content back into Value. OnValidate builds the same arguments and a fresh inner view model
 * without showing a window, then loads it against the visitor. The inner view model in ViewModel
 * is shared state: IsValid reads and writes through it whenever it is set, and it is replaced on
 * every opening and every validation.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseObjects;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.WPF.Controls.Commands;
using Valnonex.Workflows.Activities.Design.Utility;
using Valnonex.Workflows.Activities.Design.Properties;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel
{
    public sealed class BrowseRelatedObjectDialogViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Bound by the view; executing it ignores the command parameter and discards the bool?
        /// result of ShowDialog.
        /// </summary>
        private readonly ICommand _showDialogCommand;
        /// <summary>
        /// Holds the inner view model from the latest dialog or validation; until one exists,
        /// IsValid falls back to the base class state.
        /// </summary>
        private BrowseObjectReferenceViewModel _viewModel;

        #endregion

        #region Konstructor

        /// <summary>
        /// Only wires the command; the selection flags keep their field defaults (single select;
        /// static, dynamic, variable and expression allowed), and ModelItem, SourceSchemaObject and
        /// Value stay null.
        /// </summary>
        public BrowseRelatedObjectDialogViewModel()
        {
            _showDialogCommand = new DelegateCommand(obj => ShowDialog());
        }

        /// <summary>
        /// Both checks are needed because every dialog and validation passes modelItem and
        /// sourceSchemaObject on; value may be null, which leaves the content request without
        /// preselected objects.
        /// </summary>
        public BrowseRelatedObjectDialogViewModel(ModelItem modelItem, SchemaObjectDescriptor sourceSchemaObject, IEnumerable<ObjectReference> value, bool isReadOnly = false) : this()
        {
            if (modelItem == null) throw new ArgumentNullException("modelItem");
            if (sourceSchemaObject == null) throw new ArgumentNullException("sourceSchemaObject");

            ModelItem = modelItem;
            Value = value;
            SourceSchemaObject = sourceSchemaObject;
            IsReadOnly = isReadOnly;
        }

        #endregion

        #region Public methodes

        public ICommand ShowDialogCommand
        {
            get { return _showDialogCommand; }
        }

        #endregion

        #region Properties

        private IEnumerable<ObjectReference> _value;
        public IEnumerable<ObjectReference> Value
        {
            get { return _value; }
            set
            {
                // The comparison is by reference: a different collection with the same items still
                // raises the notification, while reassigning the same instance does not.
                if (_value == value) return;

                _value = value;
                RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Passed both into the editor arguments and, separately, into the content request.
        /// </summary>
        private bool _isMultySelect;
        public bool IsMultySelect
        {
            get { return _isMultySelect; }
            set
            {
                if (_isMultySelect == value) return;

                _isMultySelect = value;
                RaisePropertyChanged("IsMultySelect");
            }
        }

        private bool _allowStaticSelection = true;
        public bool AllowStaticSelection
        {
            get { return _allowStaticSelection; }
            set
            {
                if (_allowStaticSelection == value) return;

                _allowStaticSelection = value;
                RaisePropertyChanged("AllowStaticSelection");
            }
        }

        private bool _allowDynamicSelection = true;
        public bool AllowDynamicSelection
        {
            get { return _allowDynamicSelection; }
            set
            {
                if (_allowDynamicSelection == value) return;

                _allowDynamicSelection = value;
                RaisePropertyChanged("AllowDynamicSelection");
            }
        }

        private bool _allowVariableSelection = true;
        public bool AllowVariableSelection
        {
            get { return _allowVariableSelection; }
            set
            {
                if (_allowVariableSelection == value) return;

                _allowVariableSelection = value;
                RaisePropertyChanged("AllowVariableSelection");
            }
        }

        private bool _allowExpressionSelection = true;
        public bool AllowExpressionSelection
        {
            get { return _allowExpressionSelection; }
            set
            {
                if (_allowExpressionSelection == value) return;

                _allowExpressionSelection = value;
                RaisePropertyChanged("AllowExpressionSelection");
            }
        }

        /// <summary>
        /// Becomes the single entry of the target type list; the base CI passed to the editor
        /// arguments is always null here.
        /// </summary>
        private SchemaObjectDescriptor _sourceSchemaObject;
        public SchemaObjectDescriptor SourceSchemaObject
        {
            get { return _sourceSchemaObject; }
            set
            {
                if (_sourceSchemaObject == value) return;

                _sourceSchemaObject = value;
                RaisePropertyChanged("SourceSchemaObject");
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

        /// <summary>
        /// The setter raises no notification, so bindings on IsValid are not refreshed merely
        /// because the inner view model was swapped.
        /// </summary>
        public BrowseObjectReferenceViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;                
            }
        }


        #endregion

        #region Validation


        /// <summary>
        /// While an inner view model exists it is the only source of validity for both get and set;
        /// otherwise the base class state is used.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                if (ViewModel != null)
                {
                    return ViewModel.IsValid;
                }

                return base.IsValid;
            }
            set
            {
                if (ViewModel != null)
                {
                    ViewModel.IsValid = value;
                }
                else
                {
                    base.IsValid = value;
                }

                RaisePropertyChanged("IsValid");
            }
        }

        public bool? ShowDialog()
        {
            // Rebuilt on each call so that flag changes made since the last opening take effect;
            // the filter is null, and the long constructor leaves AllowWhereExpression and
            // ShowRelatedDataDefinitions true.
            var objectAttributeEditorArguments = new RelatedObjectEditorArgumentsAttribute(null, new List<SchemaObjectDescriptor>() { SourceSchemaObject }, IsMultySelect, AllowStaticSelection, AllowDynamicSelection, AllowVariableSelection, AllowExpressionSelection, null);
            var browseWindow = CreateBrowseWindow(objectAttributeEditorArguments, ModelItem, IsReadOnly);

            browseWindow.Title = Properties.Resources.VariablesBrowseTitle;

            // Blocks until the window closes; only true counts as confirmation, and false or null
            // leave Value untouched.
            var result = browseWindow.ShowDialog();
            if (result == true)
            {
                if (browseWindow.ViewModel.DynamicContent != null)
                {
                    Value = browseWindow.ViewModel.DynamicContent.Content;
                    // this.ViewModel is the instance the window was constructed with; it is marked
                    // valid so that the IsValid assignment picks up the confirmed state.
                    this.ViewModel.DynamicContent.IsValid = true;
                    this.IsValid = this.ViewModel.DynamicContent.IsValid;
                }
            }

            // Runs after confirm and cancel alike: validity is taken from the dialog content, and
            // the content is then cleared. Without content, validity resets to true, which is
            // written into the inner view model when one exists.
            if (browseWindow.ViewModel != null && browseWindow.ViewModel.DynamicContent != null)
            {
                IsValid = ViewModel.DynamicContent.IsValid;
                browseWindow.ViewModel.DynamicContent = null;
            }
            else
            {
                IsValid = true;
            }

            return result;
        }

        /// <summary>
        /// Validates without any UI by rebuilding the inner view model from the current flags and
        /// Value, loading it against the visitor and adopting its validity.
        /// </summary>
        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);

            var objectAttributeEditorArguments = new RelatedObjectEditorArgumentsAttribute(null, new List<SchemaObjectDescriptor>() { SourceSchemaObject }, IsMultySelect, AllowStaticSelection, AllowDynamicSelection, AllowVariableSelection, AllowExpressionSelection, null);

            // Discards the previous inner view model so that stale content from an earlier dialog
            // cannot affect this validation.
            ViewModel = null;

            if (ViewModel != null && ViewModel.DynamicContent != null)
            {
                ViewModel.DynamicContent = null;
            }

            // The new view model starts from a copy of the current Value; LoadData reports its
            // problems into the same visitor.
            ViewModel = BrowseObjectReferenceViewModel(objectAttributeEditorArguments, ModelItem, IsReadOnly);
            ViewModel.LoadData(errorMessageVisitor);

            // Goes through this class's own setter, which writes the value back into the new
            // ViewModel and raises the IsValid notification.
            IsValid = ViewModel.IsValid;
        }

        #endregion
        /// <summary>
        /// Each window gets a newly built inner view model, stored in ViewModel so that ShowDialog
        /// and IsValid can reach it after the window closes.
        /// </summary>
        private BrowseObjectReference CreateBrowseWindow(RelatedObjectEditorArgumentsAttribute objectAttributeEditorArguments, ModelItem activityModelItem, bool isReadOnly = false)
        {
            ViewModel = null;
            BrowseObjectReference browseWindow = null;

            
                ViewModel = BrowseObjectReferenceViewModel(objectAttributeEditorArguments, activityModelItem, isReadOnly);
                browseWindow = new BrowseObjectReference(ViewModel);
            
            // Setting Owner keeps the dialog in front of the window returned by GetActiveWindow.
            browseWindow.Owner = System.Windows.Application.Current.GetActiveWindow();

            return browseWindow;
        }

        /// <summary>
        /// Builds a content request from the editor arguments, the multi-select flag, the model
        /// item and the read-only flag; the returned view model is not stored here, callers assign
        /// it.
        /// </summary>
        private BrowseObjectReferenceViewModel BrowseObjectReferenceViewModel(RelatedObjectEditorArgumentsAttribute objectAttributeEditorArguments, ModelItem activityModelItem, bool isReadOnly)
        {
            var contentRequest = new PropertyNameContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference>(
                    null,
                    objectAttributeEditorArguments,
                    IsMultySelect,
                    activityModelItem,
                    string.Empty,
                    string.Empty,
                    isReadOnly);

            //thats a quick fix for singleSelection issue, (when there are more then 1 selectedObjects as input, caused by OnDone - when nothing was added)
            if (this.Value != null)
                contentRequest.Content = new List<ObjectReference>(this.Value);

            var viewModel = new BrowseObjectReferenceViewModel(contentRequest);

            return viewModel;
        }
    }
}
