/*
 * Configures which objects an update or remove step acts on: all fragments, a filter expression,
 * or objects picked by reference. One constructor maps a `SchemaEntryDescriptor` to a
 * `SchemaObjectDescriptor`. The other takes the descriptor as given, and `Clone` uses it. `Init`
 * loads a saved `UpdateRemoveConfiguration`, choosing the option and filling the filter and
 * references. `ShowReferenceDialog` opens a browse dialog to choose the referenced objects, and
 * `ReferencedObjectsTitle` shows them as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Activities.Presentation.Model;
using System.Windows.Input;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Data.ManageObjects;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.WhereExpression;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    public class UpdateRemoveConfigurationViewModel : ViewModelBase, ICloneable
    {
        private readonly ICommand _showReferenceDialogCommand;
        private UpdateOption _updateOption;
        private WhereExpressionViewModel _whereExpression;
        private IEnumerable<ObjectReference> _referencedObjects;
        private ModelItem _activityModelItem;
        private readonly SchemaObjectDescriptor _relatedObjectDescriptor;
        private readonly RemoveObjectType _removeObjectType;
        /// <summary>
        /// Defaults to true. When it is false, `Init` turns either all-fragments option into the
        /// filter option, so it must be set before `Init` is called.
        /// </summary>
        private bool _showAllFragmentsOption = true;

        /// <summary>
        /// Only Class (to `EntryObject`) and Relationship (to `Link`) are accepted; any other
        /// schema type throws `NotSupportedException` before the remaining fields are set.
        /// </summary>
        public UpdateRemoveConfigurationViewModel(ModelItem activityModelItem, SchemaEntryDescriptor entryObjectDescriptor, RemoveObjectType removeObjectType, bool isReadOnly)
        {
            _whereExpression = new WhereExpressionViewModel(this)
            {
                ActivityModelItem = activityModelItem
            };
            _activityModelItem = activityModelItem;
            _showReferenceDialogCommand = new DelegateCommand(ShowReferenceDialog);

            //temp mapping to SchemaObjectDescriptor
            _relatedObjectDescriptor = new SchemaObjectDescriptor
            {
                ObjectId = entryObjectDescriptor.Id,
                SchemaObjectName = entryObjectDescriptor.Name,
            };

            if (entryObjectDescriptor.SchemaType == SchemaType.Class)
            {
                _relatedObjectDescriptor.SchemaObjectType = SchemaObjectType.EntryObject;
            }
            else if (entryObjectDescriptor.SchemaType == SchemaType.Relationship)
            {
                _relatedObjectDescriptor.SchemaObjectType = SchemaObjectType.Link;
            }
            else
            {
                throw new NotSupportedException();
            }

            _removeObjectType = removeObjectType;
            IsReadOnly = isReadOnly;
        }

        public UpdateRemoveConfigurationViewModel(ModelItem activityModelItem, SchemaObjectDescriptor objectDescriptor, RemoveObjectType removeObjectType, bool isReadOnly)
        {
            _whereExpression = new WhereExpressionViewModel(this)
            {
                ActivityModelItem = activityModelItem
            };
            _activityModelItem = activityModelItem;
            _showReferenceDialogCommand = new DelegateCommand(ShowReferenceDialog);
            _relatedObjectDescriptor = objectDescriptor;
            _removeObjectType = removeObjectType;
            IsReadOnly = isReadOnly;
        }

        public ICommand ShowReferenceDialogCommand
        {
            get { return _showReferenceDialogCommand; }
        }

        public RemoveObjectType RemoveObjectType
        {
            get { return _removeObjectType; }
        }

        public UpdateOption UpdateOption
        {
            get { return _updateOption; }
            set
            {
                if (_updateOption != value)
                {
                    _updateOption = value;
                    RaisePropertyChanged(() => UpdateOption);
                }
            }
        }

        public IEnumerable<ObjectReference> ReferencedObjects
        {
            get { return _referencedObjects; }
            // A new collection also raises a change notice for the title, which is derived from
            // it.
            set
            {
                if (_referencedObjects != value)
                {
                    _referencedObjects = value;
                    RaisePropertyChanged(() => ReferencedObjects);
                    RaisePropertyChanged(() => ReferencedObjectsTitle);
                }
            }
        }

        /// <summary>
        /// Returns null when there are no references; otherwise it joins their expressions with ",
        /// ". Every reference must be an `InputVariableObjectReference`, or `Cast` throws.
        /// </summary>
        public string ReferencedObjectsTitle
        {
            get
            {
                if (_referencedObjects == null || !_referencedObjects.Any())
                {
                    return null;
                }

                return string.Join(", ", _referencedObjects.Cast<InputVariableObjectReference>().Select(item => item.Expression));
            }
        }

        public WhereExpressionViewModel WhereExpression
        {
            get => _whereExpression;
        }

        public ModelItem ActivityModelItem
        {
            get { return _activityModelItem; }
        }

        public bool ShowAllFragmentsOption
        {
            get => _showAllFragmentsOption;
            set => _showAllFragmentsOption = value;
        }

        private void ShowReferenceDialog(object param)
        {
            // The dialog gets a copy of the current references. They are replaced only when
            // `ShowDialog` returns true; a false or null result keeps them unchanged.
            IEnumerable<ObjectReference> selectedObjects = null;

            if (ReferencedObjects != null)
                selectedObjects = new List<ObjectReference>(ReferencedObjects);

            var refDialog = new BrowseRelatedObjectDialogViewModel(ActivityModelItem, _relatedObjectDescriptor, selectedObjects, IsReadOnly)
            {
                AllowDynamicSelection = false,
                AllowStaticSelection = false,
                IsMultySelect = true
            };

            if (refDialog.ShowDialog().GetValueOrDefault())
                ReferencedObjects = refDialog.Value;
        }

        public void Init(SchemaDataDefinition schemaDataDefinition, UpdateRemoveConfiguration configuration, bool isReadOnly)
        {
            this.IsReadOnly = isReadOnly;

            // The filter gets a descriptor carrying only id, name and description from the data
            // definition.
            this.WhereExpression.DataDefinition = new SchemaEntryDescriptor
            {
                Id = schemaDataDefinition.Id,
                Name = schemaDataDefinition.Name,
                Description = schemaDataDefinition.Description
            };

            this.WhereExpression.ActivityModelItem = ActivityModelItem;

            // No saved configuration means all fragments. Otherwise `AllObjects` takes precedence
            // over a filter, a filter over references, and references are the fallback.
            if (configuration == null)
            {
                UpdateOption = UpdateOption.AllFragments;
            }
            else
            {
                if (configuration.AllObjects)
                {
                    UpdateOption = UpdateOption.AllFragments;
                }
                else if (configuration.Filter != null)
                {
                    UpdateOption = UpdateOption.ByFilterExpression;
                }
                else
                {
                    UpdateOption = UpdateOption.ByObjectReferences;
                }

                // The filter is loaded whenever one is saved, even when all objects were chosen,
                // so switching to the filter option later shows it.
                if (configuration.Filter != null)
                {
                    this.WhereExpression.ObjectExpression = configuration.Filter;
                }

                ReferencedObjects = configuration.ReferencedObjects;
            }

            // Both all-fragments options fall back to the filter option when that choice is
            // hidden.
            if (!ShowAllFragmentsOption && (UpdateOption == UpdateOption.AllFragmentsButton || UpdateOption == UpdateOption.AllFragments))
            {
                UpdateOption = UpdateOption.ByFilterExpression;
            }
        }

        /// <summary>
        /// Builds the copy from the descriptor that is already mapped, so cloning never throws for
        /// the schema type. Fields are assigned directly, so the copy raises no change notices. The
        /// where-expression is cloned. The references get a new list that holds the same elements,
        /// and the activity model item is shared.
        /// </summary>
        public object Clone()
        {
            var newModel = new UpdateRemoveConfigurationViewModel(_activityModelItem, _relatedObjectDescriptor, _removeObjectType, IsReadOnly);
            newModel._updateOption = _updateOption;
            newModel._whereExpression = _whereExpression == null ? null : (WhereExpressionViewModel)_whereExpression.Clone();

            if (_referencedObjects != null)
            {
                newModel._referencedObjects = new List<ObjectReference>(_referencedObjects);
            }

            newModel._activityModelItem = _activityModelItem;
            newModel._showAllFragmentsOption = _showAllFragmentsOption;

            return newModel;
        }
    }
}
