/*
 * Hosts the editor for a pickup argument, holding one content view model for static, variable or
 * expression mode. The constructor chooses the mode from existing content and builds that view
 * model from a request carrying the content. Later mode changes from the base command build a
 * request without existing content and load the new content at once. AddVariableCommand refreshes
 * variable content and selects a newly created variable by name. AllowCreateNewVariable is
 * re-raised on every content change because it depends on which content type is current.
 */
namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel
{
#region using

using System.Activities;
using System.Linq;
using System.Windows.Input;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowsePickup;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.WPF.Controls.Commands;
#endregion


public class BrowsePickupViewModel : BrowseContainerViewModel, ILoadDataContainer
{
    private readonly PropertyNameContentRequest<PickupEditorArgumentsAttribute, PickupReference> _request;
    private readonly ICommand _addVariableCommand;
    private ContentViewModel<PickupReference> _dynamicContent;

    public BrowsePickupViewModel(PropertyNameContentRequest<PickupEditorArgumentsAttribute, PickupReference> request)
    {
        _request = request;
        _addVariableCommand = new DelegateCommand(AddVariableCommandExecute);
        IsReadOnly = request.IsReadOnly;
        InitializeContent(_request.Content);
    }

    public ContentViewModel<PickupReference> DynamicContent
    {
        get { return _dynamicContent; }
        set
        {
            _dynamicContent = value;
            RaisePropertyChanged(nameof(DynamicContent));
        }
    }

    public PickupEditorArgumentsAttribute EditorArguments => _request.EditorArguments;

    public string PropertyDisplayName => _request.PropertyDisplayName;

    public string PropertyName => _request.PropertyName;

    public PropertyNameContentRequest<PickupEditorArgumentsAttribute, PickupReference> Request => _request;

    /// <summary>
    /// Type name of the activity behind the model item, or an empty string when the current value
    /// is not an Activity.
    /// </summary>
    public string ActivityName
    {
        get
        {
            var activity = _request.ActivityModelItem.GetCurrentValue() as Activity;
            return activity != null ? activity.GetType().Name : string.Empty;
        }
    }

    /// <summary>
    /// True only while variable content is shown.
    /// </summary>
    public bool AllowCreateNewVariable => DynamicContent != null && DynamicContent is VariableBrowsePickupViewModel;

    public ICommand AddVariableCommand => _addVariableCommand;

    protected override void OnSelectObjectMode(RelatedObjectSelectionType mode)
    {
        // Uses the MultiSelect flag from the editor arguments, and no existing content is handed
        // to the new view model.
        var modelRequest = ContentRequestHelper.CreateModelItemArgumentContentRequest<PickupEditorArgumentsAttribute, PickupReference>(_request.ActivityModelItem, _request.EditorArguments, _request.EditorArguments.MultiSelect, _request.IsReadOnly);

        LoadContent(mode, modelRequest);
        if (DynamicContent != null)
        {
            DynamicContent.LoadData();
        }
    }

    private void AddVariableCommandExecute(object arg)
    {
        var variableName = arg as string;
        // A null or empty name, or any mode other than variable, makes the command do nothing.
        if (string.IsNullOrEmpty(variableName))
            return;

        var variableContent = DynamicContent as VariableBrowsePickupViewModel;
        if (variableContent != null)
        {
            // Reloading comes first so the selection by name runs against freshly loaded
            // variables.
            variableContent.LoadData();
            variableContent.SelectVariableAfterVariableCreation(variableName);
        }
    }

    private void InitializeContent(System.Collections.Generic.IList<PickupReference> content)
    {
        // With no content, Static is used unless static is disallowed, in which case Variable is
        // chosen without checking whether variables are allowed. With content, the first item's
        // type decides, and any type other than a variable or expression reference means Static.
        var mode = RelatedObjectSelectionType.Static;

        var editorArgs = _request.EditorArguments;
        var modelRequest = ContentRequestHelper.CreateModelItemArgumentContentRequest(_request.ActivityModelItem, editorArgs, editorArgs.MultiSelect, IsReadOnly, content);

        if (content == null || !content.Any())
        {
            if (!editorArgs.AllowStatic)
            {
                mode = RelatedObjectSelectionType.Variable;
            }
        }
        else if (content[0] is InputVariablePickupReference)
        {
            mode = RelatedObjectSelectionType.Variable;
        }
        else if (content[0] is ExpressionPickupReference)
        {
            mode = RelatedObjectSelectionType.Expression;
        }

        LoadContent(mode, modelRequest);
    }

    private void LoadContent(RelatedObjectSelectionType mode, ModelItemArgumentContentRequest<PickupEditorArgumentsAttribute, PickupReference> modelRequest)
    {
        // Modes without a case here, such as Dynamic, leave the current content unchanged, so
        // OnSelectObjectMode then reloads the old content.
        switch (mode)
        {
            case RelatedObjectSelectionType.Static:
                DynamicContent = new StaticBrowsePickupViewModel(modelRequest);
                break;
            case RelatedObjectSelectionType.Variable:
                DynamicContent = new VariableBrowsePickupViewModel(modelRequest);
                break;
            case RelatedObjectSelectionType.Expression:
                DynamicContent = new ExpressionPickupViewModel(modelRequest);
                break;
        }

        // Raised even when the content was not replaced.
        RaisePropertyChanged(nameof(AllowCreateNewVariable));
    }

    /// <summary>
    /// Both LoadData overloads forward to the content and do nothing when none is set.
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
}
}
