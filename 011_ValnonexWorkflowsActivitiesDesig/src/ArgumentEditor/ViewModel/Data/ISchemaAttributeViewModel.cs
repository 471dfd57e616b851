using Valnonex.Contracts.Platform.Schema.DataContracts;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    /// <summary>
    /// Value editor of a plain schema attribute.
    /// </summary>
    public interface ISchemaAttributeViewModel
    {
        SchemaAttribute SchemaAttribute { get; set; }
    }

    /// <summary>
    /// Value editor of a relation attribute.
    /// </summary>
    public interface ISchemaRelationAttributeViewModel
    {
        SchemaRelationAttribute RelationAttribute { get; set; }
    }
}
