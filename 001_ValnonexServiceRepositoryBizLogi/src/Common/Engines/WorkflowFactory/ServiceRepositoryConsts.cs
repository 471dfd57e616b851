using System;
using talnerex.SPS.DataLayer;

namespace Valnonex.ServiceRepository.Common.Engines.WorkflowFactory
{
    /// <summary>
    /// Ids of the repository's data types, read from the schema.
    /// </summary>
    public static class ServiceRepositoryConsts
    {
        public static Guid PLSLXamlComponentTypeId => SPSDataEngineSchemaReader.TypeGetIDFromName("PLSLXamlComponentType");

        public static Guid PLSLBinaryComponentTypeId => SPSDataEngineSchemaReader.TypeGetIDFromName("PLSLBinaryComponentType");
    }
}
