/*
 * Holds the edited value of a multi-valued relation attribute in two parts: the related objects to
 * add (Add) and a remove configuration (Remove). The add part is edited in a browse dialog over
 * the relation's target schema object. The remove part is edited in a separate remove-objects
 * editor. Each dialog writes back only when it is confirmed, then raises a value-changed
 * notification. Validity is taken from the browse view model, which validation creates when it is
 * missing, and ValueTitle and IsEmpty summarize whichever parts are set.
 */
namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    using System.Collections.Generic;
    using System.Windows.Input;
    using Valnonex.Contracts.Platform.Schema.DataContracts;
    using Data;
    using Valnonex.Workflows.Activities.Common.Data;
    using Valnonex.Workflows.Activities.Common.Data.ManageObjects;
    using Properties;
    using ViewModel.Base;
    using ArgumentEditor.Data;
    using Utility;

    public class MultiRelationAttributeViewModel : AttributeValueBaseViewModel, ISchemaRelationAttributeViewModel
    {
        private readonly ICommand _showAddDialogCommand;
        private readonly ICommand _showRemoveDialogCommand;

        private BrowseRelatedObjectDialogViewModel _browseViewModel;


        /// <summary>
        /// Returns null, so this attribute offers no single edit action; editing goes through
        /// AddCommand and RemoveCommand.
        /// </summary>
        public override ICommand EditCommand
        {
            get { return null; }
        }

        public ICommand AddCommand
        {
            get { return _showAddDialogCommand; }
        }

        public ICommand RemoveCommand
        {
            get { return _showRemoveDialogCommand; }
        }

        public bool IsRemoveEnabled { get; set; }

        /// <summary>
        /// Builds a comma-joined summary. For example, three added objects and a remove option of
        /// AllFragments give the add fragment formatted with 3, then ", ", then the remove fragment
        /// formatted with the all-values title. With nothing set, the result is an empty string.
        /// </summary>
        public override string ValueTitle
        {
            get
            {
                var parts = new List<string>();

                if (Add != null && Add.RelatedObjects != null)
                {
                    var addCount = Add.RelatedObjects.Count;

                    if (addCount > 0)
                    {
                        parts.Add(string.Format(Properties.Resources.AddFragmentsTitle, addCount));
                    }
                }

                if (Remove != null)
                {
                    string updateOptionTitle = null;
                    // Any option not listed here, such as NoUpdate, leaves the title null, so no
                    // remove fragment is added.
                    switch (Remove.UpdateOption)
                    {
                        case UpdateOption.AllFragments:
                            updateOptionTitle = Properties.Resources.UpdateOptionAllValueTitle;
                            break;

                        case UpdateOption.ByFilterExpression:
                            updateOptionTitle = Properties.Resources.UpdateOptionByFilterExpressionValueTitle;
                            break;

                        case UpdateOption.ByObjectReferences:
                            updateOptionTitle = Properties.Resources.UpdateOptionByObjectReferecesValueTitle;
                            break;
                    }

                    if (!string.IsNullOrEmpty(updateOptionTitle))
                    {
                        parts.Add(string.Format(Properties.Resources.RemoveFragmentsTitle, updateOptionTitle));
                    }
                }

                return string.Join(", ", parts);
            }
        }

        public SchemaRelationAttribute RelationAttribute { get; set; }

        public AddRelation Add { get; set; }

        public UpdateRemoveConfigurationViewModel Remove { get; set; }


        public MultiRelationAttributeViewModel(bool isReadOnly)
        {
            this.IsReadOnly = isReadOnly;

            this._showAddDialogCommand = new EditAttributeDelegateCommand(this.ShowAddDialog, null);
            this._showRemoveDialogCommand = new EditAttributeDelegateCommand(this.ShowRemoveDialog, null);
        }

        /// <summary>
        /// Rebuilds BrowseViewModel from RelationAttribute.Target, so RelationAttribute and
        /// AttributeViewModel must be set first.
        /// </summary>
        private void BrowseRelationViewModel()
        {
            // Cleared first, so BrowseViewModel stays null if the unsupported-type exception below
            // is thrown.
            this.BrowseViewModel = null;

            var relationBrowse = this.RelationAttribute.Target;

            var descriptor = new SchemaObjectDescriptor()
            {
                ObjectId = relationBrowse.Id,
                SchemaObjectName = relationBrowse.Name,
            };

            // Only class and relation targets map to a descriptor type; any other schema type
            // throws NotSupportedException.
            if (relationBrowse.SchemaType == SchemaType.Class)
            {
                descriptor.SchemaObjectType = SchemaObjectType.ObjectClass;
            }
            else if (relationBrowse.SchemaType == SchemaType.Relation)
            {
                descriptor.SchemaObjectType = SchemaObjectType.ObjectRelation;
            }
            else
                throw new System.NotSupportedException();

            // Preselection is a copy of the added references, so the dialog works on its own list
            // rather than on Add's; it is null when nothing has been added.
            IEnumerable<ObjectReference> references = null;

            if (this.Add != null && this.Add.RelatedObjects != null)
                references = new List<ObjectReference>(this.Add.RelatedObjects);

            this.BrowseViewModel = new BrowseRelatedObjectDialogViewModel(this.AttributeViewModel.ActivityModelItem, descriptor, references, IsReadOnly);
            this.BrowseViewModel.IsMultySelect = true;
        }

        /// <summary>
        /// Always rebuilds the browse model so its preselection matches the current Add; a
        /// cancelled or closed dialog returns without any change.
        /// </summary>
        public void ShowAddDialog()
        {
            BrowseRelationViewModel();

            if (!this.BrowseViewModel.ShowDialog().GetValueOrDefault())
                return;

            // A null result clears the existing selection but keeps the Add object; a non-null
            // result replaces it with a copy, creating Add when it is missing.
            if (this.BrowseViewModel.Value == null)
            {
                if (this.Add != null)
                    this.Add.RelatedObjects = null;
            }
            else
            {
                if (this.Add != null)
                    this.Add.RelatedObjects = new List<ObjectReference>(this.BrowseViewModel.Value);
                else
                {

                    Add = new AddRelation();
                    Add.RelatedObjects = new List<ObjectReference>(this.BrowseViewModel.Value);
                }
            }

            this.RaiseValueChanged();
        }

        public void ShowRemoveDialog()
        {
            RemoveObjectsViewModel viewModel;

            // An existing configuration is cloned so that edits in a cancelled dialog never reach
            // Remove; otherwise the constructor without a configuration is used.
            if (this.Remove != null)
            {
                var removeObjects = (UpdateRemoveConfigurationViewModel)Remove.Clone();
                viewModel = new RemoveObjectsViewModel(this.RelationAttribute.Target, this.ActivityModelItem, removeObjects, ((SchemaEntry)this.RelationAttribute).Name, RemoveObjectType.Relation, IsReadOnly);
            }
            else
                viewModel = new RemoveObjectsViewModel(this.RelationAttribute.Target, this.ActivityModelItem, ((SchemaEntry)this.RelationAttribute).Name, RemoveObjectType.Relation, IsReadOnly);

            var editor = new RemoveObjectsEditor(viewModel);

            if (!editor.ShowDialogTopmost(null).GetValueOrDefault())
                return;

            // Goes through the IsValid setter, which only affects an existing browse model but
            // always raises the change notification.
            this.IsValid = true;

            this.Remove = viewModel.UpdateRemoveConfiguration;

            this.RaiseValueChanged();
        }

        /// <summary>
        /// Copies the Add list and clones Remove, while RelationAttribute is shared by reference.
        /// BrowseViewModel is not copied, so the clone builds its own on first validation.
        /// </summary>
        public override object Clone()
        {
            var result = new MultiRelationAttributeViewModel(this.IsReadOnly);

            result.RelationAttribute = RelationAttribute;

            if (Add != null)
            {
                result.Add = new AddRelation();

                if (Add.RelatedObjects != null)
                {
                    result.Add.RelatedObjects = new List<ObjectReference>(Add.RelatedObjects);
                }
            }

            if (Remove != null)
            {
                result.Remove = (UpdateRemoveConfigurationViewModel)Remove.Clone();
            }

            result.IsRemoveEnabled = IsRemoveEnabled;

            return result;
        }

        /// <summary>
        /// Not empty when at least one object is added or the remove option is anything other than
        /// NoUpdate; an Add with an empty or null list counts as empty.
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                if (Add != null && Add.RelatedObjects != null && Add.RelatedObjects.Count > 0)
                {
                    return false;
                }
                else if (Remove != null && Remove.UpdateOption != UpdateOption.NoUpdate)
                {
                    return false;
                }

                return true;
            }
        }

        public BrowseRelatedObjectDialogViewModel BrowseViewModel
        {
            get { return _browseViewModel; }
            set
            {
                _browseViewModel = value;
                RaisePropertyChanged("BrowseViewModel");
            }
        }


        /// <summary>
        /// Creates the browse model on demand, so its validation runs even if the add dialog was
        /// never opened, then continues with the base validation.
        /// </summary>
        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            if (this.BrowseViewModel == null)
            {
                BrowseRelationViewModel();
            }

            if (this.BrowseViewModel != null)
            {
                this.BrowseViewModel.Validate(errorMessageVisitor);
            }

            base.OnValidate(errorMessageVisitor);
        }

        /// <summary>
        /// Reports true while no browse model exists; otherwise it reflects the browse model's
        /// state.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                if (this.BrowseViewModel != null)
                {
                    return this.BrowseViewModel.IsValid;
                }

                return true;
            }

            // The value is stored only on an existing browse model, so setting it before one
            // exists has no lasting effect beyond the notification.
            set
            {
                if (this.BrowseViewModel != null)
                {
                    this.BrowseViewModel.IsValid = value;
                }

                this.RaisePropertyChanged("IsValid");
            }
        }
    }
}
