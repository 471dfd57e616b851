// Stand-in for the application platform: the kind of a schema change told to the schema change observers.
namespace Valnonex.Persistence.Contracts
{
    public enum SchemaChangeType
    {
        Add = 0,
        Update = 1,
        Delete = 2,
        Replicated = 3,
        Created = Add,
        Updated = Update,
        Deleted = Delete,
    }
}
