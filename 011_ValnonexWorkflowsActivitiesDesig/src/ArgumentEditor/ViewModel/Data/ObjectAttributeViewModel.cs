/*
 * A view model for one object attribute in the argument editor. It holds the attribute's metadata,
 * wraps a value view model, and tracks which operation (None, Update or Clear) applies to the
 * attribute. The constructor links the value back to this object and subscribes to its
 * ValueChanged event, so editing the value switches Operation between Update and None and asks the
 * parent to resync its visible attributes. DisplayRequirementLevel relaxes the stored requirement
 * depending on the parent's Mode, and OnValidate combines it with Operation to set error messages.
 * Clone copies everything except the parent, which stays null until it is set.
 */
using System;
using System.Collections.Generic;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    public class ObjectAttributeViewModel : ViewModelBase, ICloneable
    {
        private string _dataDefinition;
        private readonly string _name;

        private readonly string _icon;
        private readonly AttributeValueBaseViewModel _value;

        private Valnonex.Workflows.Activities.Common.Data.ManageObjects.AttributeOperation _operation;

        private System.Activities.Presentation.Model.ModelItem _activityModelItem;

        /// <summary>
        /// Built lazily on the first read of Operations and then kept, so changing RequirementLevel
        /// later does not change the list.
        /// </summary>
        private System.Collections.Generic.List<ListItem<Valnonex.Workflows.Activities.Common.Data.ManageObjects.AttributeOperation>> _operations;

        /// <summary>
        /// Read only by DisplayRequirementLevel, where a default value lets a required attribute
        /// lose its constraint in the create modes.
        /// </summary>
        private bool _hasDefaultValue;

        private RequirementLevel _requirementLevel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectAttributeViewModel"/> class.
        /// </summary>
        /// <param name="dataDefinition"></param>
        /// <param name="name">The name.</param>
        /// <param name="icon">The icon.</param>
        /// <param name="value">The value.</param>
        /// <param name="activityModelItem">The activity model item.</param>
        /// <param name="requirementLevel"></param>
        /// <param name="hasDefaultValue"></param>
        /// <param name="parentModel"></param>
        /// <param name="isReadOnly"></param>
        public ObjectAttributeViewModel(string dataDefinition, string name, string icon, AttributeValueBaseViewModel value,
            System.Activities.Presentation.Model.ModelItem activityModelItem, RequirementLevel requirementLevel, bool hasDefaultValue, ObjectAttributesViewModel parentModel, bool isReadOnly)
        {
            _dataDefinition = dataDefinition;
            _name = name;
            _icon = icon;
            // value must not be null, because it is dereferenced here. The back-reference is set
            // before the value is stored or subscribed to.
            value.AttributeViewModel = this;
            _value = value;
            _activityModelItem = activityModelItem;
            _requirementLevel = requirementLevel;
            _hasDefaultValue = hasDefaultValue;
            // ParentModel may be null (Clone passes null), but OnValueChanged and
            // DisplayRequirementLevel dereference it, so it must be set before either of them
            // runs.
            ParentModel = parentModel;
            IsReadOnly = isReadOnly;

            // The value now holds a reference to this instance through the handler, and the
            // subscription is never removed.
            _value.ValueChanged += OnValueChanged;
        }
        public ObjectAttributesViewModel ParentModel { get; set; }

        /// <summary>
        /// A non-empty value always forces Update, even over Clear. An empty value turns Update
        /// back into None but leaves Clear or None unchanged. For example, clearing the text of an
        /// updated attribute gives None, while emptying a Clear attribute stays Clear.
        /// </summary>
        private void OnValueChanged(object sender, EventArgs e)
        {
            if (_value == null || _value.IsEmpty)
            {
                if (Operation == Valnonex.Workflows.Activities.Common.Data.ManageObjects.AttributeOperation.Update)
                {
                    Operation = Valnonex.Workflows.Activities.Common.Data.ManageObjects.AttributeOperation.None;
                }
            }
            else
            {
                Operation = Valnonex.Workflows.Activities.Common.Data.ManageObjects.AttributeOperation.Update;
            }
            // Runs after every value change, whether or not Operation changed, so the parent can
            // refresh which attributes it shows.
            ParentModel.SyncVisibleAttributes();

        }
        /// <summary>
        /// Exposed as a non-generic IList for binding. It holds None and Update, plus Clear unless
        /// the value is a multi-fragment or the stored level is BusinessRequired.
        /// </summary>
        public System.Collections.IList Operations
        {
            get
            {
                if (_operations == null)
                {
                    _operations = new System.Collections.Generic.List<ListItem<Valnonex.Workflows.Activities.Common.Data.ManageObjects.AttributeOperation>>();

                    _operations.Add(new ListItem<Valnonex.Workflows.Activities.Common.Data.ManageObjects.AttributeOperation>(Valnonex.Workflows.Activities.Common.Data.ManageObjects.AttributeOperation.None, Valnonex.Workflows.Activities.Design.Properties.Resources.AttributeOperationNone));
                    _operations.Add(new ListItem<Valnonex.Workflows.Activities.Common.Data.ManageObjects.AttributeOperation>(Valnonex.Workflows.Activities.Common.Data.ManageObjects.AttributeOperation.Update, Valnonex.Workflows.Activities.Design.Properties.Resources.AttributeOperationUpdate));

                    // skip clear operation for multi fragments and required attributes
                    if (!(_value is MultiFragmentAttributeViewModel) && (this.RequirementLevel != RequirementLevel.BusinessRequired))
                    {
                        _operations.Add(new ListItem<Valnonex.Workflows.Activities.Common.Data.ManageObjects.AttributeOperation>(Valnonex.Workflows.Activities.Common.Data.ManageObjects.AttributeOperation.Clear, Valnonex.Workflows.Activities.Design.Properties.Resources.AttributeOperationClear));
                    }
                }

                return _operations;
            }
        }

        public RequirementLevel RequirementLevel {
            get { return _requirementLevel; }
            set { _requirementLevel = value; }
        }

        /// <summary>
        /// Example: in CreateConfigurationItem, a BusinessRequired attribute with a default value
        /// gives NoConstraint. Without a default it falls through, the update-mode check fails, and
        /// it returns BusinessRequired. The two update modes always give NoConstraint.
        /// </summary>
        public RequirementLevel DisplayRequirementLevel
        {
            get
            {
                // if the data provider does not support values for required attributes, we have to disable the constraint.
                if (ParentModel.Mode == ObjectAttributesMode.CreateConfigurationItem || ParentModel.Mode == ObjectAttributesMode.AddMultifragments)
                {
                    //ADM-134088 Required attribute is not editable in the Start process activity and can't be emptied
                    if (_requirementLevel == RequirementLevel.BusinessRequired && _hasDefaultValue)
                    {
                        return RequirementLevel.NoConstraint;
                    }
                }
                if(ParentModel.Mode == ObjectAttributesMode.UpdateConfigurationItem || ParentModel.Mode == ObjectAttributesMode.UpdateMultiFragments)
                {
                    return RequirementLevel.NoConstraint;
                }
                else
                {
                   return _requirementLevel;
                }

            }
        }




        public string DataDefinition
        {
            get
            {
                return _dataDefinition;
            }
            set
            {
                if (value != _dataDefinition)
                {
                    this._dataDefinition = value;
                    // The event is raised only when the value actually changes, so setting the
                    // same string twice raises nothing.
                    this.RaisePropertyChanged(() => DataDefinition);
                }
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// For a multi-relation value, the name is formatted into one of two resource titles,
        /// chosen by whether the relation has multi-cardinality. Any other value shows the plain
        /// name.
        /// </summary>
        public string Title
        {
            get
            {
                MultiRelationAttributeViewModel multiRelation = _value as MultiRelationAttributeViewModel;
                if (multiRelation != null)
                {
                    if (multiRelation.RelationAttribute.MultiCardinalityInRelation)
                    {
                        return string.Format(Valnonex.Workflows.Activities.Design.Properties.Resources.MultiRelationNToMAttributeTitle, _name);
                    }
                    else
                    {
                        return string.Format(Valnonex.Workflows.Activities.Design.Properties.Resources.MultiRelationZeroToNAttributeTitle, _name);
                    }
                }
                return _name;
            }
        }

        public string Icon
        {
            get
            {
                return _icon;
            }
        }

        public Valnonex.Workflows.Activities.Common.Data.ManageObjects.AttributeOperation Operation
        {
            get
            {
                return _operation;
            }
            set
            {
                if (_operation != value)
                {
                    _operation = value;
                    this.RaisePropertyChanged(() => Operation);
                }
            }
        }

        public AttributeValueBaseViewModel Value
        {
            get
            {
                return _value;
            }
        }

        public System.Activities.Presentation.Model.ModelItem ActivityModelItem
        {
            get
            {
                return _activityModelItem;
            }
        }

        /// <summary>
        /// The value is copied through its own Clone, and the new constructor subscribes the clone
        /// to that copy. The parent is passed as null, so the caller must assign ParentModel before
        /// the copy's value changes or its DisplayRequirementLevel is read.
        /// </summary>
        public object Clone()
        {
            AttributeValueBaseViewModel value = (_value == null) ? null : (AttributeValueBaseViewModel) _value.Clone();

            ObjectAttributeViewModel result = new ObjectAttributeViewModel(_dataDefinition, _name, _icon, value, _activityModelItem, _requirementLevel, _hasDefaultValue, null, IsReadOnly);

            result._activityModelItem = _activityModelItem;
            // Written to the field directly, so the copy raises no PropertyChanged event for
            // Operation.
            result._operation = _operation;
            

            return result;
        }

        /// <summary>
        /// Clear never produces a message here. None produces the required message only when the
        /// displayed level is BusinessRequired. Update passes a non-empty value on to its own
        /// validation, and otherwise reports that the value is not set when the attribute is
        /// required.
        /// </summary>
        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);

            try
            {
                // Uses DisplayRequirementLevel rather than the stored level, so attributes in the
                // update modes are never reported as required.
                if (Operation == Valnonex.Workflows.Activities.Common.Data.ManageObjects.AttributeOperation.None)
                {
                    if (DisplayRequirementLevel == RequirementLevel.BusinessRequired)
                    {
                        ErrorMessage = string.Format(Valnonex.Workflows.Activities.Design.Properties.Resources.AttributeIsRequired, Name);
                    }
                }
                else if (Operation == Valnonex.Workflows.Activities.Common.Data.ManageObjects.AttributeOperation.Update)
                {
                    if (_value != null && !_value.IsEmpty)
                    {
                        _value.Validate(errorMessageVisitor);


                    }
                    else
                    {
                        if (DisplayRequirementLevel == RequirementLevel.BusinessRequired)
                        {
                            ErrorMessage = string.Format(Valnonex.Workflows.Activities.Design.Properties.Resources.AttributeOperationUpdateValueNotSet, Name);
                        }
                    }
                }
            }
            finally
            {
                // Runs in finally, so the visitor receives this object even when the value's
                // validation throws.
                errorMessageVisitor.Accept(this);
            }
        }          
    }    
}
