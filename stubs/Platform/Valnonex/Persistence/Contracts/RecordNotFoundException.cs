// Stand-in for the application platform: thrown when a record asked for by ID does not exist (or is not of the type asked for).
using System;

namespace Valnonex.Persistence.Contracts
{
    public class RecordNotFoundException : Exception
    {
        public RecordNotFoundException(string typeName, Guid id)
            : base($"Record {id} of type {typeName} not found")
        {
            TypeName = typeName;
            Id = id;
        }

        public string TypeName { get; }

        public Guid Id { get; }
    }
}
