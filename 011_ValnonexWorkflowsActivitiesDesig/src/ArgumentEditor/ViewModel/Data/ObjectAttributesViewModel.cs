/*
 * Builds and validates editable attribute rows for one schema object in one of four modes:
 * creating or updating a configuration item, adding several fragments, or updating fragments.
 * LoadData fetches schema metadata through SchemaMetadataClient unless a definition was supplied.
 * It turns each supported attribute and relation into an ObjectAttributeViewModel and restores
 * operations and values from the saved ObjectConfiguration, AddFragments or UpdateFragments. All
 * rows sit in one flat list grouped by their DataDefinition text, and an observable list holds the
 * rows currently shown. Validation runs through ErrorMessageVisitor, and saving sets
 * SaveDataFinished only after it passes.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.WPF.Controls.Commands;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Data.ManageObjects;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    /// <summary>
    /// The three public constructors share the private one and differ only in which saved data they
    /// keep; that data is read later, when LoadData or ReloadData calls InitData.
    /// </summary>
    public class ObjectAttributesViewModel : ViewModelBase, ILoadDataContainer, ICloneable
    {
        /// <summary>
        /// Rows currently shown; always a subset of _allAttributes, built lazily by the Attributes
        /// getter or the ShowAllAttributes setter.
        /// </summary>
        private ObservableCollection<ObjectAttributeViewModel> _attributes;
        /// <summary>
        /// Every row across all groups, in load order; null until a loader assigns it. A row's
        /// DataDefinition is its group key: the data definition name, or an indexed title in
        /// multi-fragment add mode.
        /// </summary>
        private List<ObjectAttributeViewModel> _allAttributes;
        private readonly ObjectAttributesMode _mode;
        private readonly ICommand _saveCommand;
        private readonly ICommand _addFragmentCommand;
        private readonly ICommand _removeFragmentCommand;
        private UpdateRemoveConfigurationViewModel _updateRemoveConfiguration;
        private readonly ModelItem _activityModelItem;
        private SchemaFullConfigurationItem _fullConfigurationItem;
        /// <summary>
        /// Starts true; InitData resets it after each load so that only changed rows show when
        /// something is already configured.
        /// </summary>
        private bool _showAllAttributes = true;
        /// <summary>
        /// Set by InitData even when metadata could not be fetched, so later LoadData calls only
        /// revalidate; ReloadData clears it to rebuild the rows.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// True only while the parameterless LoadData runs; OnValidate reads it to add the
        /// removed-attributes check and to hold back the no-attributes error.
        /// </summary>
        private bool _isValidatedOnLoad;
        private SchemaObjectDescriptor _schemaObjectDescriptor;
        private ObjectConfiguration _objectConfiguration;
        private SchemaDataDefinition _schemaDataDefinition;
        private AddFragments _addFragments;
        private UpdateFragments _updateFragments;

        private ObjectAttributesViewModel(SchemaObjectDescriptor schemaObjectDescriptor, ObjectAttributesMode mode, ModelItem activityModelItem)
        {
            _schemaObjectDescriptor = schemaObjectDescriptor;
            _mode = mode;
            _activityModelItem = activityModelItem;
            // Save validates before finishing and is disabled while read-only.
            _saveCommand = new DelegateCommand(OnSaveExecute, OnSaveCanExecute);

            // Fragment commands exist only in this mode and stay null otherwise; their can-execute
            // lambdas read IsReadOnly each time they are queried.
            if (mode == ObjectAttributesMode.AddMultifragments)
            {
                _addFragmentCommand = new DelegateCommand(OnAddFragmentExecute, obj => !IsReadOnly);
                _removeFragmentCommand = new DelegateCommand(OnRemoveFragmentExecute, obj => !IsReadOnly);
            }

            // Needed only in the update modes; LoadUpdateFragments calls Init on this instance, so
            // it must exist in UpdateMultiFragments mode. IsReadOnly is passed with the value it
            // has at construction.
            if (_mode == ObjectAttributesMode.UpdateConfigurationItem || _mode == ObjectAttributesMode.UpdateMultiFragments)
            {
                _updateRemoveConfiguration = new UpdateRemoveConfigurationViewModel(activityModelItem, schemaObjectDescriptor, RemoveObjectType.Fragment, IsReadOnly);
            }
        }

        public ObjectAttributesViewModel(SchemaObjectDescriptor schemaObjectDescriptor, ObjectAttributesMode mode, ModelItem activityModelItem, AddFragments addFragments, SchemaDataDefinition schemaDataDefinition = null) : this(schemaObjectDescriptor, mode, activityModelItem)
        {
            _addFragments = addFragments;
            _schemaDataDefinition = schemaDataDefinition;
        }

        public ObjectAttributesViewModel(SchemaObjectDescriptor schemaObjectDescriptor, ObjectAttributesMode mode, ModelItem activityModelItem, ObjectConfiguration objectConfiguration) : this(schemaObjectDescriptor, mode, activityModelItem)
        {
            _objectConfiguration = objectConfiguration;
        }

        public ObjectAttributesViewModel(SchemaObjectDescriptor schemaObjectDescriptor, ObjectAttributesMode mode, ModelItem activityModelItem, UpdateFragments updateFragments, SchemaDataDefinition schemaDataDefinition = null) : this(schemaObjectDescriptor, mode, activityModelItem)
        {
            _updateFragments = updateFragments;
            _schemaDataDefinition = schemaDataDefinition;
        }

        public SchemaFullConfigurationItem FullConfigurationItem => _fullConfigurationItem;

        /// <summary>
        /// Clears the loaded flag so LoadData rebuilds all rows from the saved data and fresh
        /// metadata instead of only revalidating.
        /// </summary>
        public void ReloadData()
        {
            _loaded = false;
            LoadData();
        }

        /// <summary>
        /// On the first call builds the rows; on later calls only revalidates. Any validation
        /// errors go to SetError as a single text.
        /// </summary>
        public void LoadData()
        {
            // Tells OnValidate to check saved attributes against the rows; the finally block
            // clears it even if loading or validation throws.
            _isValidatedOnLoad = true;

            try
            {
                // Already loaded: validation alone, still with the removed-attributes check
                // active.
                if (_loaded)
                {
                    var visitor = new ErrorMessageVisitor();
                    var isValid = Validate(visitor);

                    if (!isValid)
                    {
                        SetError(visitor.ToString());
                    }

                    return;
                }

                // InitData returns false only when saved data was supplied for the mode, so
                // validation on first load happens only then.
                if (!InitData())
                {
                    var visitor = new ErrorMessageVisitor();
                    var isValid = Validate(visitor);

                    if (!isValid)
                    {
                        SetError(visitor.ToString());
                    }
                }
            }
            finally
            {
                _isValidatedOnLoad = false;
            }
        }

        /// <summary>
        /// Loads like LoadData but collects errors in the caller's visitor instead of calling
        /// SetError; since _isValidatedOnLoad stays false, the removed-attributes check is skipped
        /// and a no-attributes error can be reported.
        /// </summary>
        public void LoadData(ErrorMessageVisitor errorMessageVisitor)
        {
            if (_loaded)
                return;

            if (!InitData())
            {
                Validate(errorMessageVisitor);
            }
        }

        /// <summary>
        /// Picks the loader by mode; success means no saved data existed for that mode. For any
        /// other mode no rows are built and the result is true.
        /// </summary>
        private bool InitData()
        {
            var success = true;

            if (Mode == ObjectAttributesMode.CreateConfigurationItem || Mode == ObjectAttributesMode.UpdateConfigurationItem)
            {
                // Each branch overwrites success, so the result depends only on the saved data of
                // the current mode.
                success = _objectConfiguration == null;
                LoadConfigurationItem();
            }

            if (Mode == ObjectAttributesMode.AddMultifragments)
            {
                success = _addFragments == null;
                LoadAddFragments();
            }

            if (Mode == ObjectAttributesMode.UpdateMultiFragments)
            {
                success = _updateFragments == null;
                LoadUpdateFragments();
            }

            // Shows every row when nothing is configured yet, otherwise only the configured ones;
            // a missing list turns show-all off.
            ShowAllAttributes = _allAttributes != null && _allAttributes.All(attribute => attribute.Operation == AttributeOperation.NoChange);
            _loaded = true;
            return success;
        }

        /// <summary>
        /// Bound to RemoveFragmentCommand with a group title as the parameter; rows are grouped by
        /// their DataDefinition text.
        /// </summary>
        private void OnRemoveFragmentExecute(object obj)
        {
            var dataDefinition = (string)obj;
            // Distinct keeps the order of first appearance, so once the removed title is taken
            // out, each remaining title's position in this list is its new number minus one.
            var dataDefinitions = _allAttributes.Select(item => item.DataDefinition).Distinct().ToList();

            dataDefinitions.Remove(dataDefinition);
            var persist = true;
            var i = 0;

            // Walks the flat list once: rows before the first row of the removed sub-record are
            // kept as they are, rows of the removed sub-record are dropped, and every later row
            // is retitled with its new position; a visible one is taken out of the visible list and
            // added back at the end. Example: with sub-records titled 1, 2 and 3, removing 2 drops
            // its rows and retitles the rows of 3 as 2.
            while (i < _allAttributes.Count)
            {
                if (persist && _allAttributes[i].DataDefinition == dataDefinition)
                {
                    persist = false;
                }

                if (!persist)
                {
                    if (_allAttributes[i].DataDefinition == dataDefinition)
                    {
                        if (_attributes.Contains(_allAttributes[i]))
                            _attributes.Remove(_allAttributes[i]);

                        _allAttributes.RemoveAt(i);
                    }
                    else
                    {
                        var visible = _attributes.Contains(_allAttributes[i]);
                        if (visible)
                            _attributes.Remove(_allAttributes[i]);
                        // Looked up in the list without the removed title: for example title 3
                        // sits at index 1 of [1, 3] and becomes 2.
                        var index = dataDefinitions.IndexOf(_allAttributes[i].DataDefinition);
                        _allAttributes[i].DataDefinition = string.Format(Resources.MultiFragmentIndexedTitle, index + 1);
                        if (visible)
                            _attributes.Add(_allAttributes[i]);

                        ++i;
                    }
                }
                else
                {
                    ++i;
                }
            }
        }

        /// <summary>
        /// Appends one empty fragment group after the existing ones. Example: rows titled 1 and 2
        /// give a count of 2, so the new rows are titled with 3.
        /// </summary>
        private void OnAddFragmentExecute(object obj)
        {
            var count = _allAttributes.Select(item => item.DataDefinition).Distinct().Count();
            // Uses the definition loaded by LoadAddFragments; the empty SingleFragment carries no
            // saved values, and Unknown cardinality lets non-nullable attributes become
            // BusinessRequired.
            var attributes = GetAttributes(_schemaDataDefinition, new SingleFragment(), string.Format(Resources.MultiFragmentIndexedTitle, count + 1), Cardinality.Unknown);
            _allAttributes.AddRange(attributes);
            // New rows join the visible list too, whatever ShowAllAttributes is.
            _attributes.AddRange(attributes);
        }

        public ObjectConfiguration ObjectConfiguration
        {
            get => _objectConfiguration;
            set => _objectConfiguration = value;
        }

        public ModelItem ActivityModelItem => _activityModelItem;

        public SchemaDataDefinition SchemaDataDefinition
        {
            get => _schemaDataDefinition;
            set => _schemaDataDefinition = value;
        }

        public ICommand AddFragmentCommand => _addFragmentCommand;

        public ICommand RemoveFragmentCommand => _removeFragmentCommand;

        public UpdateRemoveConfigurationViewModel UpdateRemoveConfiguration => _updateRemoveConfiguration;

        public ObjectAttributesMode Mode => _mode;

        public SchemaObjectDescriptor SchemaObjectDescriptor
        {
            get => _schemaObjectDescriptor;
            set => _schemaObjectDescriptor = value;
        }

        public AddFragments AddFragments
        {
            get => _addFragments;
            set => _addFragments = value;
        }

        public UpdateFragments UpdateFragments
        {
            get => _updateFragments;
            set => _updateFragments = value;
        }

        /// <summary>
        /// Picks a format by mode and inserts the schema object name; for a mode not listed the
        /// template stays empty and so does the title.
        /// </summary>
        public string Title
        {
            get
            {
                var template = string.Empty;

                switch (_mode)
                {
                    case ObjectAttributesMode.CreateConfigurationItem:
                    case ObjectAttributesMode.UpdateConfigurationItem:
                        template = Resources.ObjectAttributesConfigurationItemTitle;
                        break;
                    case ObjectAttributesMode.AddMultifragments:
                        template = Resources.ObjectAttributesAddMultifragmentsTitle;
                        break;
                    case ObjectAttributesMode.UpdateMultiFragments:
                        // The multi-fragment heading is used only when the update configuration
                        // offers the all-fragments option.
                        if (_updateRemoveConfiguration != null && _updateRemoveConfiguration.ShowAllFragmentsOption)
                        {
                            template = Resources.ObjectAttributesUpdateMultifragmentsTitle;
                        }
                        else
                        {
                            template = Resources.ObjectAttributesUpdateFragmentsTitle;
                        }
                        break;
                }

                return string.Format(template, _schemaObjectDescriptor.SchemaObjectName);
            }
        }

        /// <summary>
        /// True when nothing is loaded or every row is left at NoChange.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (_allAttributes == null)
                    return true;

                return _allAttributes.All(item => item.Operation == AttributeOperation.NoChange);
            }
        }

        public bool SaveDataFinished { get; private set; }
        public ICommand SaveCommand => _saveCommand;
        public List<ObjectAttributeViewModel> AllAttributes => _allAttributes;

        /// <summary>
        /// An empty visible list is treated as not built: it is rebuilt from all rows and
        /// ShowAllAttributes is recomputed, so when every row is NoChange the view falls back to
        /// showing them all. _allAttributes must be loaded first, since the collection constructor
        /// throws on null.
        /// </summary>
        public ObservableCollection<ObjectAttributeViewModel> Attributes
        {
            get
            {
                if (_attributes == null || _attributes.Count == 0)
                {
                    _attributes = new ObservableCollection<ObjectAttributeViewModel>(_allAttributes);
                    ShowAllAttributes = _allAttributes.All(attribute => attribute.Operation == AttributeOperation.NoChange);
                }

                return _attributes;
            }
        }

        /// <summary>
        /// A new value raises the change notice and resyncs the visible list once rows exist; an
        /// equal value does nothing.
        /// </summary>
        public bool ShowAllAttributes
        {
            get => _showAllAttributes;

            set
            {
                if (_showAllAttributes != value)
                {
                    _showAllAttributes = value;
                    RaisePropertyChanged(() => ShowAllAttributes);

                    if (_allAttributes != null)
                    {
                        if (_attributes == null)
                            _attributes = new ObservableCollection<ObjectAttributeViewModel>(_allAttributes);

                        SyncVisibleAttributes();
                    }
                }
            }
        }

        /// <summary>
        /// Showing all: by step i, rows 0 to i-1 of the full list are visible, so the visible list
        /// has at least i items and Insert at i is in range. Hiding: walks backwards so RemoveAt
        /// does not shift items still to be checked, and drops every NoChange row.
        /// </summary>
        internal void SyncVisibleAttributes()
        {
            if (ShowAllAttributes)
            {
                for (var i = 0; i < _allAttributes.Count; i++)
                {
                    if (!_attributes.Contains(_allAttributes[i]))
                        _attributes.Insert(i, _allAttributes[i]);
                }
            }
            else
            {
                for (var i = _attributes.Count - 1; i >= 0; i--)
                {
                    var currentAttribute = _attributes[i];

                    if (currentAttribute.Operation == AttributeOperation.NoChange)
                    {
                        _attributes.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// The Operation column applies only when an existing object is changed.
        /// </summary>
        public bool IsOperationColumnVisible => _mode == ObjectAttributesMode.UpdateConfigurationItem || _mode == ObjectAttributesMode.UpdateMultiFragments;

        /// <summary>
        /// When set, the update modes also report an error if no row is configured.
        /// </summary>
        public bool IsMultiFragmentsRequired { get; set; }

        /// <summary>
        /// Starts from an empty list, so a failed metadata call leaves no rows rather than null.
        /// Compositions are walked in SchemaCompositionComparer order: Title and Reference add one
        /// row per attribute of the related definition, TitleMulti and ReferenceMulti add a single
        /// row for the whole multi-fragment, and other cardinalities are skipped.
        /// </summary>
        private void LoadConfigurationItem()
        {
            _allAttributes = new List<ObjectAttributeViewModel>();
            var serviceResult = SchemaMetadataClient.GetFullConfigurationItemByName(_schemaObjectDescriptor.SchemaObjectName);

            if (!serviceResult.IsValid)
            {
                return;
            }

            _fullConfigurationItem = serviceResult.Result;

            foreach (var composition in _fullConfigurationItem.Composition.OrderBy(item => item, new SchemaCompositionComparer()))
            {
                var cardinality = (Cardinality) composition.Cardinality;

                if (cardinality == Cardinality.Title || cardinality == Cardinality.Reference)
                {
                    BaseFragment baseFragment = null;

                    // Reuses the saved fragment whose DataDefinition matches the related
                    // definition's name, falling back to an empty one so the rows are still built.
                    if (_objectConfiguration != null && _objectConfiguration.Fragments != null)
                    {
                        baseFragment = _objectConfiguration.Fragments.FirstOrDefault(fragment => fragment.DataDefinition == composition.RelatedDataDefinition.Name);
                    }

                    if (baseFragment == null)
                    {
                        baseFragment = new SingleFragment {DataDefinition = composition.RelatedDataDefinition.Name};
                    }

                    _allAttributes.AddRange(GetAttributes(composition.RelatedDataDefinition, baseFragment, cardinality));
                }
                else if (cardinality == Cardinality.TitleMulti || cardinality == Cardinality.ReferenceMulti)
                {
                    MultiFragment multiFragment = null;

                    if (_objectConfiguration != null && _objectConfiguration.Fragments != null)
                    {
                        // A saved fragment with this name must be a MultiFragment or the cast
                        // throws; with no match, null is passed and the multi-fragment starts
                        // empty.
                        multiFragment = (MultiFragment) _objectConfiguration.Fragments.FirstOrDefault(fragment => fragment.DataDefinition == composition.RelatedDataDefinition.Name);
                    }

                    _allAttributes.Add(GetMultiFragment(composition.RelatedDataDefinition, multiFragment));
                }
            }
        }

        /// <summary>
        /// Builds one row keyed by the definition name that wraps the whole multi-fragment editor.
        /// The definition must be in the loaded configuration item, as First throws otherwise.
        /// </summary>
        private ObjectAttributeViewModel GetMultiFragment(SchemaEntryDescriptor relatedDataDefinition, MultiFragment multiFragment)
        {
            var dataDefinition = _fullConfigurationItem.DataDefinitions.First(item => item.Name == relatedDataDefinition.Name);

            var multiFragmentVm = new MultiFragmentAttributeViewModel(dataDefinition, _mode, IsReadOnly);

            var attribute = new ObjectAttributeViewModel(relatedDataDefinition.Name, Resources.MultiFragmentsAttributeTitle, ImageSelector.DataDefinitionIcon, multiFragmentVm, ActivityModelItem,
                RequirementLevel.NoConstraint, false, this, IsReadOnly);

            multiFragmentVm.Load(multiFragment);
            // Loaded content marks the row as Set, so it counts as configured and stays visible.
            attribute.Operation = multiFragmentVm.IsEmpty ? AttributeOperation.NoChange : AttributeOperation.Set;
            return attribute;
        }

        /// <summary>
        /// Resolves the full definition from the loaded configuration item, so this overload works
        /// only after LoadConfigurationItem has set it; the group key is the related definition's
        /// name.
        /// </summary>
        private IList<ObjectAttributeViewModel> GetAttributes(SchemaEntryDescriptor relatedDataDefinition, BaseFragment baseFragment, Cardinality cardinality = Cardinality.Unknown)
        {
            var schemaDataDefinitions = new List<ObjectAttributeViewModel>();

            var dataDefinition = _fullConfigurationItem.DataDefinitions.First(item => item.Name == relatedDataDefinition.Name);

            schemaDataDefinitions.AddRange(GetAttributes(dataDefinition, baseFragment, relatedDataDefinition.Name, cardinality));

            return schemaDataDefinitions;
        }

        private IList<ObjectAttributeViewModel> GetAttributes(SchemaDataDefinition schemaDataDefinition, BaseFragment baseFragment, string objectAttributeDataDefinition,
            Cardinality cardinality = Cardinality.Unknown)
        {
            // A null fragment means no saved values.
            return GetAttributes(schemaDataDefinition, baseFragment == null ? null : baseFragment.Attributes, objectAttributeDataDefinition, cardinality);
        }

        /// <summary>
        /// Gathers supported plain attributes and relation attributes into one list sorted by name,
        /// drops entries without a value editor, such as UsedInType relations, and skips ID,
        /// Expression-ObjectID and TimeStamp. Each remaining entry becomes a row; when a saved
        /// attribute has the same name, its operation and value are copied onto that row. The
        /// Select is deferred and runs once, in the AddRange at the end.
        /// </summary>
        private IList<ObjectAttributeViewModel> GetAttributes(SchemaDataDefinition schemaDataDefinition, IList<BaseAttribute> baseAttributes, string objectAttributeDataDefinition,
            Cardinality cardinality = Cardinality.Unknown)
        {
            var attributeViewModels = new List<ObjectAttributeViewModel>();

            var allAttributes = schemaDataDefinition.Attributes
                .Where(a => a.Datatype == AttributeType.Currency || DataTypeManager.Instance.CheckSupportedAttributeType(a.Datatype))
                .Select(a => new {Name = a.Name, ViewModel = GetAttributeValueViewModel(schemaDataDefinition, a), IsRequired = !a.AllowNull, a.HasDefaultValue, a.BizState, Target = (SchemaEntryDescriptor) null})
                .Union(schemaDataDefinition.RelationAttributes
                    .Select(a => new {Name = a.Name, ViewModel = GetRelationAttributeValueViewModel(a), IsRequired = !a.AllowNull, HasDefaultValue = false, BizState = -1, Target = a.Target}))
                .Where(a => a.ViewModel != null)
                .OrderBy(a => a.Name)
                .ToList();

            var attributes = allAttributes
                .Where(attributeTuple => attributeTuple.Name != "ID" && attributeTuple.Name != "Expression-ObjectID" && attributeTuple.Name != "TimeStamp")
                .Select(attributeTuple =>
            {
                BaseAttribute baseAttribute = null;

                if (baseAttributes != null)
                {
                    baseAttribute = baseAttributes.FirstOrDefault(item => item.Name == attributeTuple.Name);
                }

                var icon = GetIcon(schemaDataDefinition, attributeTuple.Name);
                RequirementLevel requirementLevel;

                // Non-nullable means required, except inside a Reference composition. Example: a
                // nullable attribute with BizState 2 gives BusinessRecommended; a non-nullable one
                // under Unknown cardinality gives BusinessRequired.
                if (cardinality != Cardinality.Reference && attributeTuple.IsRequired)
                {
                    requirementLevel = RequirementLevel.BusinessRequired;
                }
                else if (attributeTuple.BizState == 2)
                {
                    requirementLevel = RequirementLevel.BusinessRecommended;
                }
                else
                {
                    requirementLevel = RequirementLevel.NoConstraint;
                }

                // Multi-relation rows never carry a requirement level, whatever the schema says.
                if (attributeTuple.ViewModel is MultiRelationAttributeViewModel)
                {
                    requirementLevel = RequirementLevel.NoConstraint;
                }

                var attribute = new ObjectAttributeViewModel(objectAttributeDataDefinition, attributeTuple.Name, icon, attributeTuple.ViewModel, ActivityModelItem, requirementLevel,
                    attributeTuple.HasDefaultValue, this, IsReadOnly);

                if (baseAttribute != null)
                {
                    attribute.Operation = baseAttribute.Operation;

                    if (baseAttribute is SingleAttribute singleAttribute)
                    {
                        attribute.Value.ObjectReference = singleAttribute.ObjectReference;
                    }
                    else if (baseAttribute is PickupAttribute pickupAttribute)
                    {
                        attribute.Value.ObjectReference = pickupAttribute.ObjectReference;
                    }
                    else if (baseAttribute is MultipleRelationAttribute multipleRelationAttribute)
                    {
                        // A saved multiple-relation attribute must map to a multi-relation row;
                        // anything else throws.
                        var multiRelationAttributeViewModel = attribute.Value as MultiRelationAttributeViewModel;

                        if (multiRelationAttributeViewModel == null)
                            throw new Exception();

                        if (multipleRelationAttribute.Add != null)
                        {
                            // Clone the list 
                            multiRelationAttributeViewModel.Add = new AddRelation();
                            multiRelationAttributeViewModel.Add.RelatedObjects = new List<ObjectReference>(multipleRelationAttribute.Add.RelatedObjects);
                        }

                        // The Remove settings are always recreated with no option and filtered on
                        // the relation target, so a row without saved remove data still has an
                        // editor.
                        multiRelationAttributeViewModel.Remove = new UpdateRemoveConfigurationViewModel(ActivityModelItem, attributeTuple.Target, RemoveObjectType.Relation, IsReadOnly)
                        {
                            UpdateOption = UpdateOption.None
                        };

                        multiRelationAttributeViewModel.Remove.WhereExpression.DataDefinition = multiRelationAttributeViewModel.RelationAttribute.Target;

                        // Only the first matching case counts: AllObjects wins over
                        // ReferencedObjects, which wins over Filter.
                        if (multipleRelationAttribute.Remove != null)
                        {
                            if (multipleRelationAttribute.Remove.AllObjects)
                            {
                                multiRelationAttributeViewModel.Remove.UpdateOption = UpdateOption.AllFragments;
                            }
                            else if (multipleRelationAttribute.Remove.ReferencedObjects != null)
                            {
                                multiRelationAttributeViewModel.Remove.UpdateOption = UpdateOption.ByObjectReferences;
                                multiRelationAttributeViewModel.Remove.ReferencedObjects = multipleRelationAttribute.Remove.ReferencedObjects;
                            }
                            else if (multipleRelationAttribute.Remove.Filter != null)
                            {
                                multiRelationAttributeViewModel.Remove.UpdateOption = UpdateOption.ByFilterExpression;
                                multiRelationAttributeViewModel.Remove.WhereExpression.ObjectExpression = multipleRelationAttribute.Remove.Filter;
                            }
                        }
                    }
                }

                return attribute;
            });

            attributeViewModels.AddRange(attributes);
            return attributeViewModels;
        }

        /// <summary>
        /// Plain attributes take their datatype's icon, relations the relation icon, and an unknown
        /// name gets null.
        /// </summary>
        private string GetIcon(SchemaDataDefinition schemaDataDefinition, string attributeName)
        {
            var schemaAttribute = schemaDataDefinition.Attributes.FirstOrDefault(attribute => attribute.Name == attributeName);

            if (schemaAttribute != null)
            {
                return ImageSelector.GetIcon(schemaAttribute.Datatype);
            }

            var schemaRelation = schemaDataDefinition.RelationAttributes.FirstOrDefault(relation => relation.Name == attributeName);

            if (schemaRelation != null)
            {
                return ImageSelector.RelationIcon;
            }

            return null;
        }

        /// <summary>
        /// Pickup is checked before currency, so a pickup currency attribute keeps its own filter.
        /// A plain currency attribute gets a pickup with a fixed filter, and the SchemaAttribute
        /// taken from the definition is itself changed to read its code from the fixed currency
        /// data definition.
        /// </summary>
        private AttributeValueBaseViewModel GetAttributeValueViewModel(SchemaDataDefinition schemaDataDefinition, SchemaAttribute schemaAttribute)
        {
            ISchemaAttributeViewModel attributeValue;

            if (schemaAttribute.IsPickup)
            {
                attributeValue = new PickupAttributeViewModel(IsReadOnly, GetPickupAttributeFilter(schemaDataDefinition, schemaAttribute));
            }
            else
            {
                if (schemaAttribute.Datatype == AttributeType.Currency)
                {
                    attributeValue = new PickupAttributeViewModel(IsReadOnly, "IsActive = 1");
                    schemaAttribute.PickupAttributeName = "CurrencyCode";
                    schemaAttribute.PickupValueDbColumnName = "CurrencyCode";
                    schemaAttribute.PickupDataDefinition = new SchemaEntryDescriptor
                    {
                        Name = "SPSCurrencyClassBase",
                        SchemaType = SchemaType.DD,
                        DisplayExpression = "CurrencyCode"
                    };
                }
                else if (DataTypeManager.Instance.CheckSupportedAttributeType(schemaAttribute.Datatype))
                {
                    attributeValue = new SingleAttributeViewModel(_fullConfigurationItem, schemaDataDefinition, IsReadOnly);
                }
                else
                {
                    throw new NotSupportedException($"Not supported attribute datatype {schemaAttribute.Datatype}");
                }
            }
            // Hands the schema attribute to whichever editor was chosen.
            attributeValue.SchemaAttribute = schemaAttribute;
            return (AttributeValueBaseViewModel) attributeValue;
        }

        /// <summary>
        /// Only State and Reason of the fixed common class get a filter, and only while a
        /// configuration item is loaded: a subquery keeping values whose state group belongs to the
        /// type named like that item. Every other case gets an empty filter, including the fragment
        /// modes, where no configuration item is loaded.
        /// </summary>
        private string GetPickupAttributeFilter(SchemaDataDefinition schemaDataDefinition, SchemaAttribute schemaAttribute)
        {
            if (_fullConfigurationItem != null && schemaDataDefinition.Name.Equals("SPSCommonClassBase", StringComparison.InvariantCultureIgnoreCase) &&
                (schemaAttribute.Name.Equals("State", StringComparison.InvariantCultureIgnoreCase) || schemaAttribute.Name.Equals("Reason", StringComparison.InvariantCultureIgnoreCase)))
            {
                return string.Format("EXISTS(SUBQUERY([Schema-MetaInfo] AS M, M.ID, M.Name = 'StateGroup' AND CAST(M.Value, integer) = base.StateGroup AND EXISTS(SUBQUERY(BasicSchemaObjectType AS B, B.ID, B.ID = M.BelongsToType AND B.Name = '{0}'))))",
                    _fullConfigurationItem.Name);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null for a null attribute or one whose name starts with UsedInType; the caller
        /// drops such entries. Multi-cardinality relations get a multi editor whose remove part is
        /// enabled only in the update modes.
        /// </summary>
        private AttributeValueBaseViewModel GetRelationAttributeValueViewModel(SchemaRelationAttribute attribute)
        {
            ISchemaRelationAttributeViewModel relationAttributeValue = null;

            if (attribute != null)
            {
                if (!attribute.Name.StartsWith("UsedInType"))
                {
                    if (attribute.MultiCardinality)
                    {
                        relationAttributeValue = new MultiRelationAttributeViewModel(IsReadOnly)
                        {
                            IsRemoveEnabled = _mode == ObjectAttributesMode.UpdateConfigurationItem || _mode == ObjectAttributesMode.UpdateMultiFragments
                        };
                    }
                    else
                    {
                        relationAttributeValue = new RelationAttributeViewModel(IsReadOnly);
                    }

                    relationAttributeValue.RelationAttribute = attribute;
                }
            }
            return (AttributeValueBaseViewModel) relationAttributeValue;
        }

        /// <summary>
        /// Uses the supplied definition or fetches it by object name; on failure it returns and
        /// leaves _allAttributes unchanged, which is null on a first load. With no saved fragments
        /// it starts one empty fragment, or none when read-only. Rows are keyed by an indexed title
        /// counted from 1, so two saved fragments give titles 1 and 2.
        /// </summary>
        private void LoadAddFragments()
        {
            if (_schemaDataDefinition == null)
            {
                var serviceResult = SchemaMetadataClient.GetDataDefinitionByName(_schemaObjectDescriptor.SchemaObjectName);

                if (serviceResult.IsValid)
                {
                    _schemaDataDefinition = serviceResult.Result;
                }
                else
                {
                    return;
                }
            }

            if (_addFragments == null || _addFragments.Items == null || _addFragments.Items.Count == 0)
            {
                _addFragments = new AddFragments();
                _addFragments.Items = new List<SingleFragment>();

                if (!IsReadOnly)
                {
                    _addFragments.Items.Add(new SingleFragment());
                }
            }

            _allAttributes = new List<ObjectAttributeViewModel>();
            var index = 1;

            foreach (var singleFragment in _addFragments.Items)
            {
                _allAttributes.AddRange(GetAttributes(_schemaDataDefinition, singleFragment, string.Format(Resources.MultiFragmentIndexedTitle, index)));
                index++;
            }
        }

        /// <summary>
        /// Builds one group keyed by the definition name from the saved attributes, if any, then
        /// passes the saved update configuration to UpdateRemoveConfiguration, which the
        /// constructor created for this mode.
        /// </summary>
        private void LoadUpdateFragments()
        {
            if (_schemaDataDefinition == null)
            {
                var serviceResult = SchemaMetadataClient.GetDataDefinitionByName(_schemaObjectDescriptor.SchemaObjectName);

                if (serviceResult.IsValid)
                {
                    _schemaDataDefinition = serviceResult.Result;
                }
                else
                {
                    return;
                }
            }

            _allAttributes = new List<ObjectAttributeViewModel>();
            _allAttributes.AddRange(GetAttributes(_schemaDataDefinition, _updateFragments?.Attributes, _schemaDataDefinition.Name));
            UpdateRemoveConfiguration.Init(_schemaDataDefinition, _updateFragments?.Configuration, IsReadOnly);
        }

        /// <summary>
        /// Copies the descriptor and clones every row, reparenting each clone to the copy; a clone
        /// is visible in the copy only if its source row is visible here. The remove configuration
        /// is cloned, while the configuration item, saved data and definition are shared by
        /// reference. The loaded flag carries over, so the copy's LoadData revalidates instead of
        /// rebuilding. With no rows here, the copy gets an empty list and no visible list.
        /// </summary>
        public object Clone()
        {
            // The private constructor gives the copy its own commands and, in update modes, a new
            // remove configuration that is replaced below.
            var objectAttributesVm = new ObjectAttributesViewModel(new SchemaObjectDescriptor(_schemaObjectDescriptor.ObjectId, _schemaObjectDescriptor.SchemaObjectType, _schemaObjectDescriptor.SchemaObjectName),
                _mode, _activityModelItem);
            objectAttributesVm._allAttributes = new List<ObjectAttributeViewModel>();

            if (_allAttributes != null)
            {
                objectAttributesVm._attributes = new ObservableCollection<ObjectAttributeViewModel>();

                foreach (var attribute in _allAttributes)
                {
                    var attributeClone = (ObjectAttributeViewModel) attribute.Clone();
                    attributeClone.ParentModel = objectAttributesVm;

                    objectAttributesVm._allAttributes.Add(attributeClone);

                    if (_attributes != null && _attributes.Contains(attribute))
                    {
                        objectAttributesVm._attributes.Add(attributeClone);
                    }
                }
            }

            // Written to the field directly, so the setter's resync does not run.
            objectAttributesVm._showAllAttributes = _showAllAttributes;
            objectAttributesVm._schemaDataDefinition = _schemaDataDefinition;

            if (_updateRemoveConfiguration != null)
            {
                objectAttributesVm._updateRemoveConfiguration = (UpdateRemoveConfigurationViewModel)_updateRemoveConfiguration.Clone();
            }

            objectAttributesVm._fullConfigurationItem = _fullConfigurationItem;
            objectAttributesVm._objectConfiguration = _objectConfiguration;
            objectAttributesVm._addFragments = _addFragments;
            objectAttributesVm._updateFragments = _updateFragments;
            objectAttributesVm._objectConfiguration = _objectConfiguration;
            objectAttributesVm._loaded = _loaded;
            objectAttributesVm.IsMultiFragmentsRequired = IsMultiFragmentsRequired;
            objectAttributesVm.IsReadOnly = IsReadOnly;
            return objectAttributesVm;
        }

        /// <summary>
        /// On failure the error text goes to SetError and SaveDataFinished is left alone; otherwise
        /// it is set to true, the only value the shown code gives it, and a change notice is
        /// raised.
        /// </summary>
        private void OnSaveExecute(object obj)
        {
            var visitor = new ErrorMessageVisitor();
            var isValid = Validate(visitor);

            if (!isValid)
            {
                SetError(visitor.ToString());
                return;
            }

            SaveDataFinished = true;
            RaisePropertyChanged(nameof(SaveDataFinished));
        }

        private bool OnSaveCanExecute(object obj)
        {
            if (IsReadOnly)
                return false;
            return true;
        }

        public bool IsValidatedOnLoad => _isValidatedOnLoad;

        /// <summary>
        /// The finally block passes this view model to the visitor on every path, including the
        /// early return, so whatever ErrorMessage holds at the end is reported.
        /// </summary>
        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);
            try
            {
                // During load, ErrorMessage is replaced by a list of saved attributes that match
                // no row, or by empty text when all match.
                if (_isValidatedOnLoad)
                {
                    var removedAttributesMessage = string.Empty;

                    if (_mode == ObjectAttributesMode.CreateConfigurationItem || _mode == ObjectAttributesMode.UpdateConfigurationItem)
                    {
                        if (_objectConfiguration != null && _objectConfiguration.Fragments != null)
                        {
                            foreach (BaseFragment fragment in _objectConfiguration.Fragments)
                            {
                                // Only single fragments are checked here; a multi-fragment is
                                // validated through its own row in GetDataDefinitionError.
                                if (fragment is SingleFragment)
                                {
                                    removedAttributesMessage = CheckRemovedAttributesMessage(fragment.DataDefinition, fragment.Attributes, removedAttributesMessage);
                                }
                            }
                        }
                    }
                    else if (_mode == ObjectAttributesMode.AddMultifragments)
                    {
                        if (_addFragments != null && _addFragments.Items != null)
                        {
                            foreach (SingleFragment fragment in _addFragments.Items)
                            {
                                removedAttributesMessage = CheckRemovedAttributesMessage(fragment.DataDefinition, fragment.Attributes, removedAttributesMessage);
                            }
                        }
                    }
                    else if (_mode == ObjectAttributesMode.UpdateMultiFragments)
                    {
                        if (_updateFragments != null)
                        {
                            // Null matches saved attributes by name alone, since update rows form
                            // a single group.
                            removedAttributesMessage = CheckRemovedAttributesMessage(null, _updateFragments.Attributes, removedAttributesMessage);
                        }
                    }

                    ErrorMessage = removedAttributesMessage;
                }

                var configurationCount = AllAttributes.Count(attribute => attribute.Operation != AttributeOperation.NoChange);

                // No configured row is an error in create and add modes, and in update modes only
                // when IsMultiFragmentsRequired is set; during load the message is held back. In
                // either case group validation is skipped.
                if (configurationCount == 0 && ((_mode != ObjectAttributesMode.UpdateConfigurationItem && _mode != ObjectAttributesMode.UpdateMultiFragments) || IsMultiFragmentsRequired))
                {
                    if (!IsValidatedOnLoad)
                    {
                        ErrorMessage = Resources.NoAttributesConfiguredError;
                    }

                    return;
                }

                // Validate data definitions
                var schemaDataDefinitions = AllAttributes.GroupBy(attribute => attribute.DataDefinition);
                // Saved before the group checks, which reuse ErrorMessage to carry their own text.
                var ownErrorMessage = ErrorMessage;

                foreach (var group in schemaDataDefinitions)
                {
                    GetDataDefinitionError(group, errorMessageVisitor);
                }

                // Keeps the missing-attributes message; without one the last group error stays.
                if (!string.IsNullOrEmpty(ownErrorMessage))
                    ErrorMessage = ownErrorMessage;
            }
            finally
            {
                errorMessageVisitor.Accept(this);
            }
        }

        /// <summary>
        /// Appends one line for each saved attribute with no row of the same name, compared
        /// case-insensitively, within the given group, or in any group when none is given. Example:
        /// saved A and B where only A has a row yields one line naming B; a second missing name
        /// follows after a CRLF.
        /// </summary>
        private string CheckRemovedAttributesMessage(string dataDefinition, IList<BaseAttribute> attributes, string removedAttributesMessage)
        {
            if (attributes != null)
            {
                foreach (var baseAttribute in attributes)
                {
                    var contained = AllAttributes.Any(attr => (string.IsNullOrEmpty(dataDefinition) || attr.DataDefinition.Equals(dataDefinition, StringComparison.InvariantCultureIgnoreCase)) && attr.Name.Equals(baseAttribute.Name, StringComparison.InvariantCultureIgnoreCase));

                    if (!contained)
                    {
                        removedAttributesMessage += string.IsNullOrEmpty(removedAttributesMessage) ? string.Empty : "\r\n";
                        var warningMessage = string.IsNullOrEmpty(dataDefinition) ? Resources.AttributeNotFoundMessage : Resources.AttributeInDDNotFoundMessage;
                        removedAttributesMessage += string.Format(warningMessage, baseAttribute.Name, dataDefinition);
                    }
                }
            }
            return removedAttributesMessage;
        }

        /// <summary>
        /// Validates one group and, on errors, sets ErrorMessage and calls Accept(this) so the
        /// outer visitor receives the text. A multi-fragment group holds one row, validated as a
        /// whole under a heading with its title.
        /// </summary>
        private void GetDataDefinitionError(IGrouping<string, ObjectAttributeViewModel> attributes, ErrorMessageVisitor errorMessageVisitor)
        {
            if (attributes.First().Value is MultiFragmentAttributeViewModel)
            {
                var multifragmentErrorVisitor = new ErrorMessageVisitor();
                var attributeVm = attributes.First();
                attributeVm.Validate(multifragmentErrorVisitor);

                if (!string.IsNullOrEmpty(multifragmentErrorVisitor.ToString()))
                {
                    ErrorMessage = $"{$"{Resources.MultiFragmentConfigurationError} {attributeVm.Title}"}\r\n{multifragmentErrorVisitor}";
                    errorMessageVisitor.Accept(this);
                }
            }
            else
            {
                // Each failing row adds its name indented by two spaces and its own messages
                // indented by four, with every inner line break re-indented. Example: a row Name
                // with two errors gives a row line followed by two lines starting with four
                // spaces.
                var attributesErrorVisitor = new ErrorMessageVisitor();

                foreach (var attributeVm in attributes)
                {
                    var innerVisitor = new ErrorMessageVisitor();

                    if (!attributeVm.Validate(innerVisitor))
                    {
                        ErrorMessage = $"  {string.Format(Resources.AttributeConfigurationError, attributeVm.Name)}\r\n    {innerVisitor.ToString().Replace("\r\n", "\r\n    ")}";
                        attributesErrorVisitor.Accept(this);
                    }
                }

                if (!string.IsNullOrEmpty(attributesErrorVisitor.ToString()))
                {
                    var format = string.Empty;

                    // A leading line break separates this group's block from text the outer
                    // visitor already holds.
                    if (string.IsNullOrEmpty(errorMessageVisitor.ToString()))
                        format = "{0}\r\n{1}";
                    else
                    {
                        format = "\r\n{0}\r\n{1}";
                    }

                    ErrorMessage = string.Format(format, string.Format(Resources.DataDefinitionConfigurationError, attributes.Key), attributesErrorVisitor);
                    errorMessageVisitor.Accept(this);
                }
            }
        }
    }
}
