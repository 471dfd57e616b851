/*
 * Edits a multi-fragment attribute value made of up to three optional parts: one that adds
 * fragments, one that updates them and one that removes them. Each command works on a copy of its
 * part, either cloned or newly built, and passes it to a delegate set from outside. The copy is
 * kept only when that delegate returns true, and then a value change is raised. Load builds the
 * parts from a MultiFragment, while ValueTitle, IsEmpty, validation and Clone combine whichever
 * parts are non-null. The commands do nothing until the matching EditAction, AddAction or
 * RemoveAction is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Data.ManageObjects;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{

    public class MultiFragmentAttributeViewModel : AttributeValueBaseViewModel
    {
        private readonly ICommand _editCommand;
        private readonly ICommand _addCommand;
        private readonly ICommand _removeCommand;
        /// <summary>
        /// Editor callbacks receive a working copy and return true to accept it. While a callback
        /// is null, its command returns at once and changes nothing.
        /// </summary>
        Func<ObjectAttributesViewModel, bool> _editAction;
        Func<ObjectAttributesViewModel, bool> _addAction;
        Func<RemoveObjectsViewModel, bool> _removeAction;

        private readonly SchemaDataDefinition _schemaDataDefinition;

        #region ViewModel Properties

        /// <summary>
        /// A null part means the value has no add, update or remove section. These fields are set
        /// only by Load or by an accepted command.
        /// </summary>
        private ObjectAttributesViewModel _addObjectAttributes;
        private ObjectAttributesViewModel _updateObjectAttributes;
        private RemoveObjectsViewModel _removeObjectAttributes;
        /// <summary>
        /// Stored so that Clone can pass the same mode to the copy it creates.
        /// </summary>
        private readonly ObjectAttributesMode _mode;

        #endregion

        public MultiFragmentAttributeViewModel(SchemaDataDefinition schemaDataDefinition, ObjectAttributesMode mode, bool isReadOnly)
        {
            // Each command wraps a private handler. The handlers read the Action delegates when
            // they run, so those delegates can be assigned after construction.
            _editCommand = new EditAttributeDelegateCommand(OnEditExecute);
            _addCommand = new EditAttributeDelegateCommand(OnAddExecute);
            _removeCommand = new EditAttributeDelegateCommand(OnRemoveExecute);
            _schemaDataDefinition = schemaDataDefinition;
            _mode = mode;
            IsReadOnly = isReadOnly;
        }

        #region ViewModel Accessors

        public string DataDefinition => _schemaDataDefinition.Name;

        public ObjectAttributesViewModel AddObjectAttributes
        {
            get
            {
                return _addObjectAttributes;
            }
        }

        public ObjectAttributesViewModel UpdateObjectAttributes
        {
            get
            {
                return _updateObjectAttributes;
            }
        }

        public RemoveObjectsViewModel RemoveObjectAttributes
        {
            get
            {
                return _removeObjectAttributes;
            }
        }

        #endregion

        public override ICommand EditCommand => _editCommand;

        public ICommand AddCommand => _addCommand;

        public ICommand RemoveCommand => _removeCommand;

        public Func<ObjectAttributesViewModel, bool> EditAction
        {
            get
            {
                return _editAction;
            }

            set
            {
                _editAction = value;
            }
        }
        public Func<ObjectAttributesViewModel, bool> AddAction
        {
            get
            {
                return _addAction;
            }

            set
            {
                _addAction = value;
            }
        }

        public Func<RemoveObjectsViewModel, bool> RemoveAction
        {
            get
            {
                return _removeAction;
            }

            set
            {
                _removeAction = value;
            }
        }

        public ObjectAttributesMode Mode => _mode;

        /// <summary>
        /// The title lists the parts in a fixed order: update, then add, then remove, joined with
        /// ", ". For example, an update set to all fragments plus additions in two data definitions
        /// gives the formatted update title, then ", ", then the add title with 2. With no parts
        /// the result is an empty string.
        /// </summary>
        public override string ValueTitle
        {
            get
            {
                List<string> titleParts = new List<string>();
                // update part first
                if (_updateObjectAttributes != null)
                {
                    if (_updateObjectAttributes.UpdateRemoveConfiguration != null)
                    {
                        string updateOptionDescription = null;
                        // Only the three listed options produce a description. Any other option,
                        // including 0, leaves the description null, so the update section is left
                        // out of the title.
                        switch (_updateObjectAttributes.UpdateRemoveConfiguration.UpdateOption)
                        {
                            case UpdateOption.AllFragments:
                                updateOptionDescription = Properties.Resources.UpdateOptionAllValueTitle;
                                break;
                            case UpdateOption.ByFilterExpression:
                                updateOptionDescription = Properties.Resources.UpdateOptionByFilterExpressionValueTitle;
                                break;
                            case UpdateOption.ByObjectReferences:
                                updateOptionDescription = Properties.Resources.UpdateOptionByObjectReferecesValueTitle;
                                break;
                        }

                        if (!string.IsNullOrEmpty(updateOptionDescription))
                        {
                            titleParts.Add(string.Format(Properties.Resources.UpdateFragmentsTitle, updateOptionDescription));
                        }
                    }
                }
                // add part second
                if (_addObjectAttributes != null)
                {
                    // Counts distinct data definitions among attributes whose Operation is not 0.
                    // For example, three changed attributes spread over two data definitions give
                    // 2. If no attribute is changed, nothing is added to the title.
                    int addAttributesCount = _addObjectAttributes.Attributes.Where(attribute => attribute.Operation != 0).Select(attribute => attribute.DataDefinition).Distinct().Count();
                    if (addAttributesCount > 0)
                    {
                        titleParts.Add(string.Format(Properties.Resources.AddFragmentsTitle, addAttributesCount));
                    }
                }
                // remove part last
                if (_removeObjectAttributes != null)
                {
                    if (_removeObjectAttributes.UpdateRemoveConfiguration != null)
                    {
                        string updateOptionDescription = null;
                        // The same option-to-text mapping as the update section, formatted with
                        // the remove title instead.
                        switch (_removeObjectAttributes.UpdateRemoveConfiguration.UpdateOption)
                        {
                            case UpdateOption.AllFragments:
                                updateOptionDescription = Properties.Resources.UpdateOptionAllValueTitle;
                                break;
                            case UpdateOption.ByFilterExpression:
                                updateOptionDescription = Properties.Resources.UpdateOptionByFilterExpressionValueTitle;
                                break;
                            case UpdateOption.ByObjectReferences:
                                updateOptionDescription = Properties.Resources.UpdateOptionByObjectReferecesValueTitle;
                                break;
                        }

                        if (!string.IsNullOrEmpty(updateOptionDescription))
                        {
                            titleParts.Add(string.Format(Properties.Resources.RemoveFragmentsTitle, updateOptionDescription));
                        }
                    }
                }
                return string.Join(", ", titleParts);
            }
        }

        /// <summary>
        /// The add and update parts count as content when AllAttributes has any entry. The remove
        /// part counts only when it has a real option, and for ByObjectReferences only when at
        /// least one reference is listed.
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                if (_addObjectAttributes != null)
                {
                    if (_addObjectAttributes.AllAttributes.Count > 0)
                    {
                        return false;
                    }
                }
                if (_updateObjectAttributes != null)
                {
                    if (_updateObjectAttributes.AllAttributes.Count > 0)
                    {
                        return false;
                    }
                }
                if (_removeObjectAttributes != null)
                {
                    // UpdateOption 0 means no remove choice has been made, so that part adds
                    // nothing.
                    if (_removeObjectAttributes.UpdateRemoveConfiguration.UpdateOption != 0)
                    {
                        if (_removeObjectAttributes.UpdateRemoveConfiguration.UpdateOption == UpdateOption.AllFragments)
                        {
                            return false;
                        }
                        if (_removeObjectAttributes.UpdateRemoveConfiguration.UpdateOption == UpdateOption.ByFilterExpression)
                        {
                            return false;
                        }
                        if (_removeObjectAttributes.UpdateRemoveConfiguration.UpdateOption == UpdateOption.ByObjectReferences)
                        {
                            if (_removeObjectAttributes.UpdateRemoveConfiguration.ReferencedObjects != null 
                                && _removeObjectAttributes.UpdateRemoveConfiguration.ReferencedObjects.Any())
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
        }

        public override object Clone()
        {
            // The copy gets the same schema definition, mode and read-only flag, plus clones of
            // each non-null part. The Action delegates are not copied, so the copy's commands do
            // nothing until new delegates are set.
            var multiFragmentAttributeViewModel = new MultiFragmentAttributeViewModel(_schemaDataDefinition, _mode, this.IsReadOnly);
            if (this._addObjectAttributes != null)
            {
                multiFragmentAttributeViewModel._addObjectAttributes = (ObjectAttributesViewModel)this._addObjectAttributes.Clone();
            }
            if (this._updateObjectAttributes != null)
            {
                multiFragmentAttributeViewModel._updateObjectAttributes = (ObjectAttributesViewModel)this._updateObjectAttributes.Clone();
            }
            if (this._removeObjectAttributes != null)
            {
                multiFragmentAttributeViewModel._removeObjectAttributes = (RemoveObjectsViewModel)this._removeObjectAttributes.Clone();
            }
            return multiFragmentAttributeViewModel;
        }

        #region Start Methods

        /// <summary>
        /// Builds a fresh update part when none exists, otherwise clones the current one. Because
        /// the editor works on a copy, a rejected edit leaves the stored part unchanged.
        /// </summary>
        private void OnEditExecute()
        {
            if (_editAction == null)
                return;

            ObjectAttributesViewModel clone;
            if (_updateObjectAttributes == null)
            {
                clone = new ObjectAttributesViewModel(new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Schema, _schemaDataDefinition.Name),
                    ObjectAttributesMode.UpdateMultiFragments, ActivityModelItem, (UpdateFragments)null, _schemaDataDefinition);
                // The new update part is loaded with a null UpdateFragments before it is handed to
                // the editor.
                clone.LoadData();
            }
            else
            {
                clone = (ObjectAttributesViewModel)_updateObjectAttributes.Clone();
            }
            if (_editAction(clone))
            {
                // with allable defaults it can happen, that no attribute is modified:
                // then it can happen, that fragment is modified that was empty..
                // or it can happen, the all attributes are on defaults and can be ignored.
                // set to null to ignore this
                if (clone.Attributes.All(attribute => attribute.Operation == 0))
                {
                    _updateObjectAttributes = null;
                }
                else
                {
                    _updateObjectAttributes = clone;
                }
                // Raised only when the edit is accepted, including when the accepted result drops
                // the update part to null.
                RaiseValueChanged();
            }

        }


        private void OnAddExecute()
        {
            if (_addAction == null)
                return;

            ObjectAttributesViewModel clone;
            if (_addObjectAttributes == null)
            {
                clone = new ObjectAttributesViewModel(new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Schema, _schemaDataDefinition.Name),
                    ObjectAttributesMode.AddMultifragments, ActivityModelItem, (AddFragments)null, _schemaDataDefinition);
                clone.IsReadOnly = IsReadOnly;
            }
            else
            {
                clone = (ObjectAttributesViewModel)_addObjectAttributes.Clone();
            }
            // Unlike update and remove, an accepted add part is always kept, even if no attribute
            // in it was changed.
            if (_addAction(clone))
            {
                _addObjectAttributes = clone;
                RaiseValueChanged();
            }
        }


        private void OnRemoveExecute()
        {
            if (_removeAction == null)
                return;

            RemoveObjectsViewModel clone;
            if (_removeObjectAttributes == null)
            {
                // The descriptor is built from the schema definition in the same way Load builds
                // it, so a new remove part matches a loaded one.
                var schemaEntryDescriptor = new SchemaEntryDescriptor
                {
                    Id = _schemaDataDefinition.Id,
                    Name = _schemaDataDefinition.Name,
                    Description = _schemaDataDefinition.Description
                };
                clone = new RemoveObjectsViewModel(schemaEntryDescriptor, ActivityModelItem, schemaEntryDescriptor.Name, RemoveObjectType.Fragment, IsReadOnly);
            }
            else
            {
                clone = (RemoveObjectsViewModel)_removeObjectAttributes.Clone();
            }
            if (_removeAction(clone))
            {
                // An accepted remove part is thrown away when it is incomplete. That happens when
                // a filter expression is chosen but the expression is empty, or when object
                // references are chosen but none are listed. For example, ByObjectReferences with
                // an empty list sets the part to null, and IsEmpty then ignores the remove
                // section.
                if ((clone.UpdateRemoveConfiguration.UpdateOption == UpdateOption.ByFilterExpression && string.IsNullOrEmpty(clone.UpdateRemoveConfiguration.WhereExpression.Expression)) ||
                    (clone.UpdateRemoveConfiguration.UpdateOption == UpdateOption.ByObjectReferences && 
                     (clone.UpdateRemoveConfiguration.ReferencedObjects == null || !clone.UpdateRemoveConfiguration.ReferencedObjects.Any())))
                {
                    _removeObjectAttributes = null;
                }
                else
                {
                    _removeObjectAttributes = clone;
                }
                RaiseValueChanged();
            }

        }

        #endregion

        /// <summary>
        /// A null input does nothing. A section missing from the input leaves the matching existing
        /// part as it was rather than clearing it.
        /// </summary>
        public void Load(MultiFragment multiFragment)
        {
            if (multiFragment == null)
                return;

            if (multiFragment.AddFragments != null)
            {
                // The add and update descriptors take their name from
                // multiFragment.DataDefinition. The remove descriptor takes its name from the
                // schema definition.
                _addObjectAttributes = new ObjectAttributesViewModel(new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Schema, multiFragment.DataDefinition), ObjectAttributesMode.AddMultifragments,
                    ActivityModelItem, multiFragment.AddFragments, _schemaDataDefinition);
                // The read-only flag is set before LoadData, so the loaded data reflects it.
                _addObjectAttributes.IsReadOnly = IsReadOnly;
                _addObjectAttributes.LoadData();
            }
            if (multiFragment.UpdateFragments != null)
            {
                _updateObjectAttributes = new ObjectAttributesViewModel(new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Schema, multiFragment.DataDefinition),
                    ObjectAttributesMode.UpdateMultiFragments,
                    ActivityModelItem, multiFragment.UpdateFragments, _schemaDataDefinition);
                _updateObjectAttributes.IsReadOnly = IsReadOnly;
                // The update configuration is initialised from the stored fragments before
                // LoadData runs.
                _updateObjectAttributes.UpdateRemoveConfiguration.Init(_schemaDataDefinition, multiFragment.UpdateFragments.Configuration, IsReadOnly);
                _updateObjectAttributes.LoadData();
            }
            if (multiFragment.RemoveFragments != null)
            {
                var schemaEntryDescriptor = new SchemaEntryDescriptor
                {
                    Id = _schemaDataDefinition.Id,
                    Name = _schemaDataDefinition.Name,
                    Description = _schemaDataDefinition.Description
                };
                _removeObjectAttributes = new RemoveObjectsViewModel(schemaEntryDescriptor, ActivityModelItem, schemaEntryDescriptor.Name, RemoveObjectType.Fragment, IsReadOnly);
                // The remove part is restored only through its configuration. It has no attribute
                // data to load.
                _removeObjectAttributes.UpdateRemoveConfiguration.Init(_schemaDataDefinition, multiFragment.RemoveFragments.Configuration, IsReadOnly);
            }
        }

        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            // Base validation runs first. Then each present part reports in add, update, remove
            // order into the same visitor, so all messages collect in one place.
            base.OnValidate(errorMessageVisitor);
            if (_addObjectAttributes != null)
            {
                _addObjectAttributes.Validate(errorMessageVisitor);
            }
            if (_updateObjectAttributes != null)
            {
                _updateObjectAttributes.Validate(errorMessageVisitor);
            }
            if (_removeObjectAttributes != null)
            {
                _removeObjectAttributes.Validate(errorMessageVisitor);
            }
        }

        /// <summary>
        /// Starts from the base flag and ANDs in each present part with the non-short-circuit
        /// &amp;, so every part's IsValid getter is evaluated.
        /// </summary>
        public override bool IsValid { get { bool valid = base.IsValid;
                if (_addObjectAttributes != null)
                {
                    valid = valid & _addObjectAttributes.IsValid;
                }
                if (_updateObjectAttributes != null)
                {
                    valid = valid & _updateObjectAttributes.IsValid;
                }
                if (_removeObjectAttributes != null)
                {
                    valid = valid & _removeObjectAttributes.IsValid;
                }
                return valid;
            }
            set
            {
                // The setter changes only the base flag. The getter still ANDs in the parts, so
                // setting true reads back false while any part is invalid.
                base.IsValid = value;
                this.RaisePropertyChanged("IsValid");
            }
        }
    }
}
