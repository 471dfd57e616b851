namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema
{
    /// <summary>
    /// A tree node that stands for a query expression, such as "T(Order).Customer.Name".
    /// </summary>
    public interface IDynamicTreeViewItemViewModel
    {
        string Expression { get; set; }

        Valnonex.Contracts.Platform.Schema.DataContracts.SchemaEntryDescriptor RelatedDataDefinition { get; }
    }
}
