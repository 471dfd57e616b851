// Stand-in for the application platform (workflow activity runtime).
using System;
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>Creates and copies attribute references.</summary>
    public static class ObjectAttributeReferenceFactory
    {
        public static ObjectAttributeReference Create(Type resultType, SchemaObjectDescriptor schemaObject)
        {
            return new ObjectAttributeReference { ResultType = resultType, SchemaObject = schemaObject };
        }

        public static ObjectAttributeReference Clone(ObjectAttributeReference source)
        {
            if (source == null)
                return null;
            return new ObjectAttributeReference
            {
                ResultType = source.ResultType,
                SchemaObject = source.SchemaObject,
                Expression = source.Expression,
                ResultVariableName = source.ResultVariableName
            };
        }
    }
}
