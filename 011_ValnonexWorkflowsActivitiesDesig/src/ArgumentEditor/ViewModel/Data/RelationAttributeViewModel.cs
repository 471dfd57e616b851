/*
 * Edits a single-valued relation or fragment attribute by opening a dialog that browses related
 * objects. Each edit, load or lazy validation builds a fresh dialog view model from
 * RelationAttribute.Target and preselects the current reference. It keeps that view model, and
 * validation and IsValid use it as well. LoadData validates right away and turns failures into
 * this view model's error. While it runs, IsValidatedOnLoad is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    public class RelationAttributeViewModel : AttributeValueBaseViewModel, ISchemaRelationAttributeViewModel, ILoadDataContainer
    {
        private readonly ICommand _editCommand;
        /// <summary>
        /// Holds the last dialog view model that was built. It starts null until the first edit,
        /// load or validation. IsValid includes its validity only once it exists.
        /// </summary>
        public BrowseRelatedObjectDialogViewModel _viewModel;
        /// <summary>
        /// Set to true only while one of the LoadData overloads is validating, and reset to false
        /// afterwards.
        /// </summary>
        private bool _isValidatedOnLoad;

        public override ICommand EditCommand
        {
            get
            {
                return _editCommand;
            }
        }

        public override string ValueTitle
        {
            get
            {
                return ObjectReference?.ToString();
            }
        }

        public SchemaRelationAttribute RelationAttribute { get; set; }

        public override ObjectReference ObjectReference { get; set; }

        public RelationAttributeViewModel(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
            _editCommand = new EditAttributeDelegateCommand(() => ShowEditorDialog());
        }

        public void ShowEditorDialog()
        {
            // A new dialog view model is built for each edit and kept afterwards. If the dialog
            // returns false or null, it counts as cancel and nothing changes. A null selection
            // clears the value. Otherwise only the first selected object is kept.
            ViewModel = BrowseViewModel();

            // Cancel
            if (!ViewModel.ShowDialog().GetValueOrDefault())
                return;

            //check if objects are selected
            if (ViewModel.Value == null)
                ObjectReference = null;
            else
                ObjectReference = ViewModel.Value.FirstOrDefault();

            RaiseValueChanged();
        }

        private BrowseRelatedObjectDialogViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                _viewModel = null;
                _viewModel = value;
            }
        }

        private BrowseRelatedObjectDialogViewModel BrowseViewModel()
        {
            // RelationAttribute must be set. The target descriptor's id and name are used to
            // identify the object to browse.
            SchemaEntryDescriptor schemaEntryDescriptor = RelationAttribute.Target;
            SchemaObjectDescriptor schemaObjectDescriptor = new SchemaObjectDescriptor
            {
                ObjectId = schemaEntryDescriptor.Id,
                SchemaObjectName = schemaEntryDescriptor.Name
            };

            // Only Fragment and Relation targets are mapped. Any other schema type throws
            // NotSupportedException, so editing, loading and validating all fail for such
            // attributes.
            if (schemaEntryDescriptor.SchemaType == SchemaType.Fragment)
            {
                schemaObjectDescriptor.SchemaObjectType = SchemaObjectType.Fragment;
            }
            else if (schemaEntryDescriptor.SchemaType == SchemaType.Relation)
            {
                schemaObjectDescriptor.SchemaObjectType = SchemaObjectType.Relation;
            }
            else
                throw new NotSupportedException();

            // Preselection is a one-element list holding the current reference, or null when
            // nothing is set.
            IEnumerable<ObjectReference> or = null;
            if (ObjectReference != null)
                or = new List<ObjectReference> { ObjectReference };

            var viewModel = new BrowseRelatedObjectDialogViewModel(AttributeViewModel.ActivityModelItem, schemaObjectDescriptor, or, IsReadOnly);
            return viewModel;
        }

        public override object Clone()
        {
            var clone = new RelationAttributeViewModel(IsReadOnly);
            clone.RelationAttribute = RelationAttribute;
            clone.ObjectReference = ObjectReference;
            return clone;
        }

        public override bool IsEmpty
        {
            get
            {
                return ObjectReference == null;
            }
        }

        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);
            // Validation builds the dialog view model lazily when none exists yet, so the current
            // reference can be checked even if the dialog was never opened.
            if (ViewModel == null)
            {
                ViewModel = BrowseViewModel();
            }
            ViewModel.Validate(errorMessageVisitor);
        }

        public override bool IsValid
        {
            get
            {
                if (ViewModel != null)
                {
                    // The non-short-circuit & means both validity getters are evaluated each time.
                    return base.IsValid &
                           ViewModel.IsValid;
                }
                return base.IsValid;
            }
            set
            {
                // Only the base flag is written here. The dialog view model's own validity is left
                // as it is, so the getter can still return false after setting true.
                base.IsValid = value;
                RaisePropertyChanged(nameof(IsValid));
            }
        }

        public void LoadData()
        {
            // Validates into a private visitor, so the messages from this call are collected apart
            // from any caller. On failure, its text becomes this view model's error.
            _isValidatedOnLoad = true;
            ViewModel = BrowseViewModel();
            ErrorMessageVisitor tmp = new ErrorMessageVisitor();

            var valid = ViewModel.Validate(tmp);
            if (!valid)
            {
                SetError(tmp.ToString());
            }
            _isValidatedOnLoad = false;
        }

        /// <summary>
        /// Like LoadData(), but the messages go into the caller's visitor. On failure, the whole
        /// text of that visitor is set as this view model's error.
        /// </summary>
        public void LoadData(ErrorMessageVisitor errorMessageVisitor)
        {
            _isValidatedOnLoad = true;
            ViewModel = BrowseViewModel();

            var valid = ViewModel.Validate(errorMessageVisitor);
            if (!valid)
            {
                SetError(errorMessageVisitor.ToString());
            }
            _isValidatedOnLoad = false;
        }

        public bool IsValidatedOnLoad
        {
            get
            {
                return _isValidatedOnLoad;
            }
        }
    }
}
