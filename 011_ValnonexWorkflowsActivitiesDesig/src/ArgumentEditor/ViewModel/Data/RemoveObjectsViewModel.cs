/*
 * Holds the configuration for a step that removes multiple fragments or relations. Most of the
 * state lives in an UpdateRemoveConfigurationViewModel, and its where-expression is bound to the
 * schema entry and activity at construction. Title and subtitle are chosen by RemoveObjectType.
 * The clear command resets the update option, the referenced objects and the where-expression.
 * Validity, validation and load-time checks each combine this view model's own state with the
 * inner configuration's results.
 */
using System;
using System.Activities.Presentation.Model;
using System.Windows.Input;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.WPF.Controls.Commands;
using Valnonex.Workflows.Activities.Common.Data.ManageObjects;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.Properties;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    public class RemoveObjectsViewModel : ViewModelBase, ICloneable, ILoadDataContainer
    {
        private readonly ICommand _saveCommand;
        private readonly ICommand _clearCommand;

        private readonly SchemaEntryDescriptor _schemaEntryDescriptor;
        private readonly ModelItem _activityModelItem;
        private readonly string _name;
        private readonly RemoveObjectType _removeObjectType;
        /// <summary>
        /// Assigned in the constructor and replaced only by Clone. The constructor dereferences it,
        /// so it is never null after construction.
        /// </summary>
        public UpdateRemoveConfigurationViewModel UpdateRemoveConfiguration { get; private set; }

        /// <summary>
        /// Convenience overload. It creates a new inner configuration from the same descriptor,
        /// activity, remove type and read-only flag, then chains to the full constructor.
        /// </summary>
        public RemoveObjectsViewModel(SchemaEntryDescriptor schemaEntryDescriptor, ModelItem activityModelItem, string name, RemoveObjectType removeObjectType, bool isReadOnly)
            : this(schemaEntryDescriptor, activityModelItem, new UpdateRemoveConfigurationViewModel(activityModelItem, schemaEntryDescriptor, removeObjectType, isReadOnly), name, removeObjectType, isReadOnly)
        {
        }

        /// <summary>
        /// The inner configuration's where-expression gets the schema descriptor and activity here.
        /// A caller-supplied configuration is rebound to these values.
        /// </summary>
        public RemoveObjectsViewModel(SchemaEntryDescriptor schemaEntryDescriptor, ModelItem activityModelItem, UpdateRemoveConfigurationViewModel internalViewModel, string name, RemoveObjectType removeObjectType, bool isReadOnly)
        {
            // The can-execute predicates read IsReadOnly and UpdateOption whenever they are
            // queried. Creating the commands before IsReadOnly is assigned is therefore harmless.
            _saveCommand = new DelegateCommand(OnSaveExecute, OnSaveCanExecute);
            _clearCommand = new DelegateCommand(OnClearExecute, obj => !IsReadOnly);

            _schemaEntryDescriptor = schemaEntryDescriptor;
            _activityModelItem = activityModelItem;
            UpdateRemoveConfiguration = internalViewModel;
            _removeObjectType = removeObjectType;
            _name = name;

            UpdateRemoveConfiguration.WhereExpression.DataDefinition = schemaEntryDescriptor;
            UpdateRemoveConfiguration.WhereExpression.ActivityModelItem = activityModelItem;
            IsReadOnly = isReadOnly;
        }

        public string WindowTitle
        {
            get
            {
                // Fragment selects the fragment texts. Every other RemoveObjectType value falls
                // through to the relation texts.
                return _removeObjectType == RemoveObjectType.Fragment ? Workflows.Activities.Design.Properties.Resources.RemoveMultiFragmentsTitle : Workflows.Activities.Design.Properties.Resources.RemoveMultiRelationsTitle;
            }
        }

        public string SubTitle
        {
            get
            {
                var tmp = _removeObjectType == RemoveObjectType.Fragment ? Workflows.Activities.Design.Properties.Resources.RemoveMultiFragmentsSubTitle : Workflows.Activities.Design.Properties.Resources.RemoveMultiRelationsSubTitle;
                // The chosen resource string is used as a format string, with the configured name
                // as its only argument.
                return string.Format(tmp, _name);
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand;
            }
        }

        public ICommand ClearCommand
        {
            get
            {
                return _clearCommand;
            }
        }

        public ModelItem ActivityModelItem
        {
            get
            {
                return _activityModelItem;
            }
        }

        public object Clone()
        {
            // The new instance first gets a fresh inner configuration from the constructor. That
            // configuration is then replaced by UpdateRemoveConfiguration.Clone(). The
            // constructor's where-expression binding is applied only to the fresh configuration,
            // not to the cloned one that replaces it.
            var result = new RemoveObjectsViewModel(_schemaEntryDescriptor, _activityModelItem, _name, _removeObjectType, IsReadOnly);
            if (UpdateRemoveConfiguration != null)
                result.UpdateRemoveConfiguration = (UpdateRemoveConfigurationViewModel)UpdateRemoveConfiguration.Clone();
            return result;
        }

        private void OnSaveExecute(object obj)
        {
        }

        private void OnClearExecute(object obj)
        {
            // Resets the selection to no update option, no referenced objects and an empty
            // where-expression. After this, OnSaveCanExecute reports false.
            UpdateRemoveConfiguration.UpdateOption = UpdateOption.None;
            UpdateRemoveConfiguration.ReferencedObjects = null;
            UpdateRemoveConfiguration.WhereExpression.Clear();
        }

        private bool OnSaveCanExecute(object obj)
        {
            // Save is enabled only once an update option other than None is chosen, and never in
            // read-only mode.
            return UpdateRemoveConfiguration.UpdateOption != UpdateOption.None && !IsReadOnly;
        }

        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);
            if (UpdateRemoveConfiguration != null)
            {
                UpdateRemoveConfiguration.Validate(errorMessageVisitor);
            }
        }

        public override bool IsValid
        {
            get
            {
                // The base flag is ANDed with the inner configuration's validity, so an invalid
                // configuration makes the whole view model invalid.
                bool value = base.IsValid;
                if (UpdateRemoveConfiguration != null)
                    value &= UpdateRemoveConfiguration.IsValid;
                return value;
            }
            set
            {
                base.IsValid = value;
                RaisePropertyChanged(nameof(IsValid));
            }
        }

        public void LoadData()
        {
            // Validates the inner configuration into a private visitor. On failure, that visitor's
            // text becomes this view model's error.
            if (UpdateRemoveConfiguration != null)
            {
                ErrorMessageVisitor tmp = new ErrorMessageVisitor();
                var valid = UpdateRemoveConfiguration.Validate(tmp);
                if (!valid)
                {
                    SetError(tmp.ToString());
                }
            }
        }

        public void LoadData(ErrorMessageVisitor errorMessageVisitor)
        {
            if (UpdateRemoveConfiguration != null)
            {
                // Same as LoadData(), but messages go into the caller's visitor, and its whole
                // text is used as the error.
                var valid = UpdateRemoveConfiguration.Validate(errorMessageVisitor);
                if (!valid)
                {
                    SetError(errorMessageVisitor.ToString());
                }
            }
        }
    }
}
