/*
 * Reads expression builder functions: each row becomes a FlowFunctionFullInfo with its JSON
 * columns deserialized, and LocalizationReader supplies the schema localization of the same class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common.Json;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.RepositoryContracts;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Common.Extensions;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DWP.Workflows.Persistence
{
    /// <summary>
    /// The functions of the expression builder. Parameters and return type are stored as JSON
    /// (FlowFunctionParameterInfo[] and FlowDataModelItemType).
    /// </summary>
    public class FlowFunctionRepository : IFlowFunctionRepository
    {
        private const string ClassName = "DWPWorkflowFunctionClassBase";
        private readonly IDbProvider _dbProvider;

        public FlowFunctionRepository(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        /// <summary>
        /// Null columns get defaults instead of failing: Category becomes 0, Enabled false,
        /// Parameters an empty array and ReturnType null. Category and Enabled go through Convert
        /// rather than GetField, so the stored column only has to be convertible to int or bool. A
        /// non-null Parameters or ReturnType has to hold JSON of its target type.
        /// </summary>
        public FlowFunctionFullInfo[] GetFunctions() =>
            _dbProvider.GetUnsecureData(ClassName, "ID, Name, Description, Code, Category, Enabled, Parameters, ReturnType", (string)null, r => new FlowFunctionFullInfo
            {
                Id = r.GetField<Guid>("ID"),
                Name = r.GetField<string>("Name"),
                Description = r.GetField<string>("Description"),
                Code = r.GetField<string>("Code"),
                CategoryValue = r.IsNull("Category") ? 0 : Convert.ToInt32(r["Category"]),
                Enabled = !r.IsNull("Enabled") && Convert.ToBoolean(r["Enabled"]),
                Parameters = r.IsNull("Parameters") ? Array.Empty<FlowFunctionParameterInfo>() : r.GetField<string>("Parameters").FromJson<FlowFunctionParameterInfo[]>(),
                ReturnType = r.IsNull("ReturnType") ? null : r.GetField<string>("ReturnType").FromJson<FlowDataModelItemType>()
            });

        public Dictionary<Guid, LocalizationDataAttribute[]> GetFunctionsSchemaLocalization() => LocalizationReader.Read(_dbProvider, ClassName);
    }
}
