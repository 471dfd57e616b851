/*
 * Hosts the editor for a related-object argument, holding one content view model for whichever
 * mode supplies the value: static, static tree, dynamic query, variable or expression. The
 * constructor resolves the schema object from BaseCI, or from the first existing item when BaseCI
 * is empty. It then picks the starting mode and builds content through AssignDynamicContent. Later
 * mode changes arrive through OnSelectObjectMode and schema changes through the SchemaObject
 * setter, and both rebuild along the same path. Data definitions are fetched once and cached for
 * the lookup search and for dynamic content, while loading, validation and validity are forwarded
 * to the current content.
 */
namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel
{
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.WPF.Controls.Lookups;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.Services;
#endregion

public class BrowseObjectReferenceViewModel : BrowseContainerViewModel, ILoadDataContainer
{
    /// <summary>
    /// Source request whose EditorArguments supply the mode flags; those arguments are also written
    /// to when BaseCI is taken from existing content.
    /// </summary>
    private readonly PropertyNameContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference> _propertyNameContentRequest;
    /// <summary>
    /// Cache of all data definitions; it is null until LoadDataDefinitions first runs and is never
    /// null after that.
    /// </summary>
    private IList<SchemaEntryDescriptor> _dataDefinitions;
    private ContentViewModel<ObjectReference> _dynamicContent;
    /// <summary>
    /// Mode of the most recent AssignDynamicContent call, reused when SchemaObject changes; it is
    /// recorded even when the content is not replaced.
    /// </summary>
    private RelatedObjectSelectionType _mode;
    /// <summary>
    /// Schema object of the last actual rebuild; AssignDynamicContent compares its name with the
    /// current one to skip redundant rebuilds.
    /// </summary>
    private SchemaEntryDescriptor _previousSchemaObject;
    private SchemaEntryDescriptor _schemaObject;

    public BrowseObjectReferenceViewModel(PropertyNameContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference> propertyNameContentRequest)
    {
        IsReadOnly = propertyNameContentRequest.IsReadOnly;
        _propertyNameContentRequest = propertyNameContentRequest;

        // Without BaseCI the base entity counts as empty, and IsBaseEntityEmpty stays true even if
        // AssignChosenSchemaName then fills BaseCI from content, so DataDefinitions keeps
        // returning the full list.
        if (_propertyNameContentRequest.EditorArguments.BaseCI == null)
        {
            IsBaseEntityEmpty = true;
            AssignChosenSchemaName();
        }
        else
        {
            // Table maps to SchemaType.Class, and every other SchemaObjectType maps to
            // SchemaType.Type.
            _schemaObject = new SchemaEntryDescriptor
            {
                Name = _propertyNameContentRequest.EditorArguments.BaseCI.SchemaObjectName,
                SchemaType = _propertyNameContentRequest.EditorArguments.BaseCI.SchemaObjectType == SchemaObjectType.Table ? SchemaType.Class : SchemaType.Type
            };
        }

        // The schema object has to be resolved first because dynamic content setup reads
        // SchemaObject to pick its data definition.
        InitializeDynamicContent(_propertyNameContentRequest.Content);
        ItemsProvider = new DefaultItemsProvider(SearchForItems);
    }

    private void AssignChosenSchemaName()
    {
        // With no content, or with a first item that yields no base schema object, _schemaObject
        // stays null and BaseCI stays empty.
        if (_propertyNameContentRequest.Content != null && _propertyNameContentRequest.Content.Any())
        {
            if (_propertyNameContentRequest.Content[0] is DynamicObjectReference && (_propertyNameContentRequest.Content[0] as QueryObjectReference).BaseSchemaObject != null)
            {
                _propertyNameContentRequest.EditorArguments.BaseCI = (_propertyNameContentRequest.Content[0] as QueryObjectReference).BaseSchemaObject;
                _schemaObject = new SchemaEntryDescriptor
                {
                    Name = _propertyNameContentRequest.EditorArguments.BaseCI.SchemaObjectName,
                    SchemaType = _propertyNameContentRequest.EditorArguments.BaseCI.SchemaObjectType == SchemaObjectType.Table ? SchemaType.Class : SchemaType.Type
                };
            }
        }
    }

    public ContentViewModel<ObjectReference> DynamicContent
    {
        get { return _dynamicContent; }
        set
        {
            _dynamicContent = value;
            RaisePropertyChanged(nameof(DynamicContent));
        }
    }

    public RelatedObjectEditorArgumentsAttribute RelatedObjectEditorArguments => _propertyNameContentRequest.EditorArguments;

    public string PropertyName => _propertyNameContentRequest.PropertyName;

    public string PropertyDisplayName => _propertyNameContentRequest.PropertyDisplayName;

    protected override void OnSelectObjectMode(RelatedObjectSelectionType mode)
    {
        // Data is loaded only when AssignDynamicContent actually replaced the content; a skipped
        // rebuild leaves the existing content and its data as they are.
        if (InitNewRelatedObjects(mode))
        {
            DynamicContent?.LoadData();
        }
    }

    private bool InitNewRelatedObjects(RelatedObjectSelectionType selectObjectModeEnum)
    {
        // Unlike the request built in InitializeDynamicContent, this one receives no existing
        // references, and it carries this view model's IsReadOnly.
        var modelItemArgumentContentRequest = new ModelItemArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference>(RelatedObjectEditorArguments, _propertyNameContentRequest.IsResultValueArray, _propertyNameContentRequest.ActivityModelItem, IsReadOnly);
        return AssignDynamicContent(selectObjectModeEnum, modelItemArgumentContentRequest);
    }

    private bool AssignDynamicContent(RelatedObjectSelectionType selectObjectModeEnum, ModelItemArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference> modelItemArgumentContentRequest)
    {
        _mode = selectObjectModeEnum;
        ContentViewModel<ObjectReference> dynamicContent = null;
        switch (selectObjectModeEnum)
        {
            case RelatedObjectSelectionType.Static:
                // A non-empty ParentExpression selects the tree variant of static browsing.
                if (string.IsNullOrEmpty(modelItemArgumentContentRequest.EditorArguments.ParentExpression))
                {
                    dynamicContent = new StaticBrowseObjectViewModel(modelItemArgumentContentRequest);
                }
                else
                {
                    dynamicContent = new StaticTreeBrowseObjectViewModel(modelItemArgumentContentRequest);
                }
                break;
            case RelatedObjectSelectionType.Dynamic:
                dynamicContent = new DynamicBrowseObjectViewModel(modelItemArgumentContentRequest);
                break;
            case RelatedObjectSelectionType.Variable:
                dynamicContent = new VariableBrowseObjectViewModel(modelItemArgumentContentRequest);
                break;
            case RelatedObjectSelectionType.Expression:
                dynamicContent = new ExpressionBrowseObjectViewModel(modelItemArgumentContentRequest);
                break;
        }

        if (dynamicContent != null)
        {
            dynamicContent.IsReadOnly = IsReadOnly;
        }

        // The freshly built content is discarded and false is returned when the schema name
        // matches that of the last rebuild and the current content already has the same concrete
        // type. For example, re-selecting Static with an unchanged schema object keeps the
        // existing StaticBrowseObjectViewModel. On the first call _previousSchemaObject and
        // _dynamicContent are null, so content is always assigned, and a null schema object never
        // matches.
        if (_previousSchemaObject != null 
         && _schemaObject != null 
         && _previousSchemaObject.Name == _schemaObject.Name 
         && _dynamicContent != null 
         && dynamicContent != null 
         && _dynamicContent.GetType() == dynamicContent.GetType())
            return false;
        // This is recorded only when a rebuild goes ahead, so the next comparison is made against
        // the schema of the content actually shown.
        _previousSchemaObject = _schemaObject;

        if (selectObjectModeEnum == RelatedObjectSelectionType.Dynamic)
        {
            // Fills the cache before the lookup below.
            LoadDataDefinitions();

            var dynamicBrowseObjectViewModel = dynamicContent as DynamicBrowseObjectViewModel;
            if (dynamicBrowseObjectViewModel != null)
            {
                if (SchemaObject != null)
                {
                    if (_dataDefinitions != null)
                    {
                        // The match is by exact, case-sensitive name; with no match the where
                        // expression gets a null data definition.
                        dynamicBrowseObjectViewModel.WhereExpression.DataDefinition = _dataDefinitions.FirstOrDefault(item => item.Name == SchemaObject.Name);
                    }
                    else
                    {
                        var dataDefinitionResult = SchemaMetadataClient.GetDataDefinitionByName(SchemaObject.Name);

                        if (!dataDefinitionResult.IsValid)
                        {
                            dynamicBrowseObjectViewModel.WhereExpression.DataDefinition = null;
                        }
                        else
                        {
                            dynamicBrowseObjectViewModel.WhereExpression.DataDefinition = new SchemaEntryDescriptor
                            {
                                Id = dataDefinitionResult.Result.Id,
                                Name = dataDefinitionResult.Result.Name,
                                Description = dataDefinitionResult.Result.Description
                            };
                        }
                    }
                }

                // Set whether or not a schema object was chosen.
                dynamicBrowseObjectViewModel.WhereExpression.ActivityModelItem = _propertyNameContentRequest.ActivityModelItem;
            }
        }

        // Going through the property raises PropertyChanged so bound views pick up the new
        // content.
        DynamicContent = dynamicContent;
        return true;
    }

    /// <summary>
    /// Picks the starting mode. With no existing references it takes the first allowed of Static,
    /// Dynamic, Variable and Expression, falling back to Static when none is allowed. Otherwise the
    /// concrete type of the first reference decides, and any other type also means Static.
    /// </summary>
    private void InitializeDynamicContent(IList<ObjectReference> objectsReference)
    {
        var mode = RelatedObjectSelectionType.Static;
        if (objectsReference == null || !objectsReference.Any())
        {
            if (RelatedObjectEditorArguments.AllowStatic) mode = RelatedObjectSelectionType.Static;
            else if (RelatedObjectEditorArguments.AllowDynamic) mode = RelatedObjectSelectionType.Dynamic;
            else if (RelatedObjectEditorArguments.AllowVariable) mode = RelatedObjectSelectionType.Variable;
            else if (RelatedObjectEditorArguments.AllowExpression) mode = RelatedObjectSelectionType.Expression;

            InitNewRelatedObjects(mode);
        }
        else
        {
            // Existing references are passed on so the new content receives the stored value.
            var modelRequest = new ModelItemArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference>(objectsReference, RelatedObjectEditorArguments, _propertyNameContentRequest.IsResultValueArray, _propertyNameContentRequest.ActivityModelItem, _propertyNameContentRequest.IsReadOnly);
            if (objectsReference[0] is DynamicObjectReference)
            {
                mode = RelatedObjectSelectionType.Dynamic;
            }
            else if (objectsReference[0] is StaticObjectReference)
            {
                mode = RelatedObjectSelectionType.Static;
            }
            else if (objectsReference[0] is InputVariableObjectReference)
            {
                mode = RelatedObjectSelectionType.Variable;
            }
            else if (objectsReference[0] is ExpressionObjectReference)
            {
                mode = RelatedObjectSelectionType.Expression;
            }

            AssignDynamicContent(mode, modelRequest);
        }
    }

    public IItemsProvider ItemsProvider { get; set; }

    /// <summary>
    /// Returns definitions sorted by Name with null entries dropped. A blank search returns all of
    /// them; otherwise it keeps those whose Name or non-blank DisplayName starts with the text,
    /// ignoring case. For example, "acc" keeps an entry named Account and one whose DisplayName is
    /// Access Log.
    /// </summary>
    private IEnumerable SearchForItems(string searchText)
    {
        var dataDefinitions = DataDefinitions.Where(a => a != null).OrderBy(a => a.Name);

        return string.IsNullOrWhiteSpace(searchText) ? dataDefinitions.ToArray() : dataDefinitions.Where(a => a.Name.StartsWith(searchText, StringComparison.OrdinalIgnoreCase) || (!string.IsNullOrWhiteSpace(a.DisplayName) && a.DisplayName.StartsWith(searchText, StringComparison.OrdinalIgnoreCase))).ToArray();
    }

    /// <summary>
    /// When a base entity is fixed, this yields a one-item list holding the case-insensitive name
    /// match, which is null if nothing matches, hence the null filter in SearchForItems; otherwise
    /// it is the whole cached list.
    /// </summary>
    public IEnumerable<SchemaEntryDescriptor> DataDefinitions
    {
        get
        {
            var dataDefinitionBaseCi = LoadDataDefinitions();
            if (!IsBaseEntityEmpty)
            {
                var baseEntity = dataDefinitionBaseCi.FirstOrDefault(a => a.Name != null && a.Name.Equals(SchemaObject.Name, StringComparison.OrdinalIgnoreCase));
                return new List<SchemaEntryDescriptor>() { baseEntity };
            }
            return _dataDefinitions;
        }
    }

    /// <summary>
    /// An invalid service result is cached as an empty list, so a failed fetch is never retried by
    /// this instance.
    /// </summary>
    private IEnumerable<SchemaEntryDescriptor> LoadDataDefinitions()
    {
        if (_dataDefinitions != null)
            return _dataDefinitions;

        var dataDefs = SchemaMetadataClient.GetDataDefinitions();
        if (!dataDefs.IsValid)
        {
            _dataDefinitions = new List<SchemaEntryDescriptor>();
        }
        else
        {
            _dataDefinitions = dataDefs.Result.ToList();
        }

        return _dataDefinitions;
    }

    public SchemaEntryDescriptor SchemaObject
    {
        get { return _schemaObject; }
        set
        {
            // Order matters here: the old value becomes _previousSchemaObject before the rebuild
            // in the current mode, and that rebuild is skipped when the name and the content type
            // are both unchanged.
            _previousSchemaObject = _schemaObject;
            _schemaObject = value;
            InitNewRelatedObjects(_mode);

            // Dynamic content, whether rebuilt or kept, gets BaseCI recomputed from its
            // where-expression data definition and is then reloaded; other content is rebuilt but
            // not loaded here.
            if (DynamicContent is DynamicBrowseObjectViewModel)
            {
                var changedContent = DynamicContent as DynamicBrowseObjectViewModel;
                var changedDataDefinition = changedContent.WhereExpression.DataDefinition;
                if (changedDataDefinition != null)
                {
                    // Class maps back to Table, and any other schema type maps to View.
                    changedContent.EditorArguments.BaseCI = new SchemaObjectDescriptor(changedDataDefinition.Id, changedDataDefinition.SchemaType == SchemaType.Class ? SchemaObjectType.Table : SchemaObjectType.View, changedDataDefinition.Name);
                }
                changedContent.LoadData();
            }

            RaisePropertyChanged(nameof(SchemaObject));
        }
    }

    public bool IsBaseEntityEmpty { get; set; }

    /// <summary>
    /// Both LoadData overloads do nothing when no content is set.
    /// </summary>
    public void LoadData()
    {
        if (DynamicContent != null)
        {
            DynamicContent.LoadData();
        }
    }

    public void LoadData(ErrorMessageVisitor errorMessageVisitor)
    {
        if (DynamicContent != null)
        {
            DynamicContent.LoadData(errorMessageVisitor);
        }
    }

    /// <summary>
    /// Validation is forwarded to the content; with no content, nothing is reported.
    /// </summary>
    protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
    {
        if (DynamicContent != null)
        {
            DynamicContent.Validate(errorMessageVisitor);
        }
    }

    /// <summary>
    /// Validity lives on the current content when there is one and on the base otherwise; the
    /// setter raises PropertyChanged in both cases.
    /// </summary>
    public override bool IsValid
    {
        get
        {
            if (DynamicContent != null)
            {
                return DynamicContent.IsValid;
            }
            return base.IsValid;
        }

        set
        {
            if (DynamicContent != null)
            {
                DynamicContent.IsValid = value;
            }
            else
            {
                base.IsValid = value;
            }

            RaisePropertyChanged(nameof(IsValid));
        }
    }
}
}
