// Stand-in for the application platform: told of every schema change and of pickup data edits.
using System.Data;

namespace Valnonex.Persistence.Contracts
{
    public interface ISchemaChangeObserver
    {
        void SchemaChanged(SchemaObject schemaObject, SchemaObject updatedSchemaObject, SchemaChangeType changeType);

        void UpdatePickupData(ObjectClassSchema classSchema, DataTable original, DataTable updated);
    }
}
